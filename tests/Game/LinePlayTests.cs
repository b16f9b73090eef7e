/*
 * Plays Line levels end to end. Each test starts the game for a returning player (or a first-time
 * one), enters a level through MyTools.EnterLevel as a pack row would, and draws with finger
 * strokes from Game.Draw. Line follows each cell's preCell and nextCell links to read back the
 * line through a cell, so assertions compare paths by cell index. The board comments above some
 * tests give the solution lines those steps rely on. One test rewrites level sheets in a
 * StreamingAssets copy to get a board that is not square.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class LinePlayTests
{
    static LineGamingScene Scene => WEntry.instance.GetLogic<LineGamingScene>();
    static LineGamingPanel Panel => Game.Panel<LineGamingPanel>();

    // What a level's pack row on the pack screen does: enter the level, then frames until its board is built.
    static void Enter(EGameMode mode, int diff, int index)
    {
        // Levels are listed from 0, so index 1 is element 0 of the difficulty's list.
        var row = LineGamingScene.GetLevelDataInfoByMode(mode)[diff][index - 1];
        MyTools.EnterLevel(row, EGameType.Line, mode);
        // Waits for this very row, not just any level, and for the open panel. The 1.5 s after
        // that lets the board finish building.
        World.Until(() => Scene.currentLevelRowData == row && Panel.isOpened);
        StandIn.Wait(1.5f);
    }

    static void Play(EGameMode mode, int diff, int index)
    {
        // A new returning player every time, so coins, exp and progress start from the same
        // values.
        Game.Start(EGameType.Line, Game.Returning());
        Enter(mode, diff, index);
    }

    // The line through cell, from the end it was started at.
    static int[] Line(int cell)
    {
        var c = Scene.GetCell(cell);
        while (c.preCell != null) c = c.preCell;
        var line = new List<int>();
        for (; c != null; c = c.nextCell) line.Add(c.index);
        return line.ToArray();
    }

    [Fact]
    public void FirstStart_GuideShowsTheFirstLine_DrawingWins_ResultShowsLevelAndExp_NextOpensLevelTwo()
    {
        // A fresh folder holds a first-time player, so the guides run and the home setting button
        // is disabled.
        string dir = World.Reset();
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        Assert.False(Node<Button>(Game.Panel<HomePanel>(), "Button_setting").enabled);
        TapAndWait("Button_play");
        var welcome = Game.Panel<DifficultyPanel>().CurWelcomeGuide;
        Assert.False(welcome.IsGuideEnd);
        TapAndWait("Normal_1");
        Game.Tap("Text_lable_open");
        World.Until(() => Scene.currentLevelRowData != null && Game.Panel<LineGuidePanel>().isOpened);
        StandIn.Wait(1);

        var finger = Node<Image>(Game.Panel<LineGuidePanel>(), "Image_finger");
        Assert.True(finger.enabled);
        var first = Scene.currentLevelRowData.lines[0].list;
        // A stroke from the far end of the first line to its second cell leaves no line through
        // that cell while the guide is showing.
        Draw(first[first.Count - 1], first[1]);
        Assert.Single(Line(first[1]));
        DrawSolution();
        Assert.True(Scene.IsPass);
        WaitForResult();

        Assert.True(Node<RectTransform>(Panel, "normal_level_pass").gameObject.activeSelf);
        Assert.Equal(Singleton<PlayerInfoData>.Instance.expProgress, Node<Slider>(Panel, "Img_bar_slider").value);
        Assert.True(Node<Slider>(Panel, "Img_bar_slider").value > 0);
        Assert.False(Singleton<PlayerInfoData>.Instance.IsFirstPlay);
        Assert.True(welcome.IsGuideEnd);

        Game.Tap("Button_next");
        Assert.Equal(2, Scene.currentLevelRowData.index);
        Assert.False(Scene.IsPass);

        // After a relaunch in the same folder the player is past first play, so the setting button
        // is enabled.
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        Assert.True(Node<Button>(Game.Panel<HomePanel>(), "Button_setting").enabled);
    }

    // Beginner 3:  A 3,2,1,0   B 4,5,6,7,11   C 10,9,8,12   D 13,14,15
    [Fact]
    public void Drawing_StepsOnlyToNeighbours_ReleaseBesideTheEndJoins_AnEndpointErasesItsLine_OwnCellBacktracks()
    {
        Play(EGameMode.Normal, 1, 3);
        Draw(3, 1);
        Assert.Equal(new[] { 3, 2, 1, 0 }, Line(3));
        // Pressing an end of a finished line erases it, so 3 and 2 both stand alone.
        Draw(3);
        Assert.Equal(new[] { 3 }, Line(3));
        Assert.Single(Line(2));

        // Coming back onto its own cell 5 cuts the stroke back to 4,5.
        Draw(4, 5, 6, 7, 5);
        Assert.Equal(new[] { 4, 5 }, Line(4));
    }

    [Fact]
    public void Drawing_CrossingCutsTheOtherLine_BackingOutRestoresIt_ReleasingKeepsTheCut()
    {
        Play(EGameMode.Normal, 1, 3);
        Draw(4, 5, 6);
        // Line C's end 10 is dragged onto 6, which belongs to B's stroke 4,5,6.
        StandIn.Press(At(10));
        StandIn.Frame();
        StandIn.Move(At(6));
        StandIn.Frame();
        Assert.Equal(new[] { 4, 5 }, Line(4));
        Assert.Equal(new[] { 10, 6 }, Line(10));
        // Moving off 6 while the finger is still down gives B its cell back.
        StandIn.Move(At(10));
        StandIn.Frame();
        Assert.Equal(new[] { 4, 5, 6 }, Line(4));
        StandIn.Move(At(6));
        StandIn.Frame();
        // Releasing on 6 makes the cut stay.
        StandIn.Release();
        StandIn.Frame();
        Assert.Equal(new[] { 4, 5 }, Line(4));
        Assert.Equal(new[] { 10, 6 }, Line(10));
    }

    // Beginner 4: A 0,4,8,12,13,9,5,1,2   B 6,10,14,15,11,7,3
    [Fact]
    public void Win_OnlyWithEveryPairJoinedAndNoCellEmpty_EmptyCellsTwinkle()
    {
        Play(EGameMode.Normal, 1, 4);
        // Partial strokes of A and B leave cells such as 8 empty, so the level is not passed.
        Draw(0, 1, 2);
        Draw(6, 7, 3);
        Assert.False(Scene.IsPass);
        // An empty cell gets a twinkle sequence; a filled one does not.
        Assert.NotNull(Scene.GetCell(8).TwinkleSequence);
        Assert.Null(Scene.GetCell(1).TwinkleSequence);

        DrawSolution();
        Assert.True(Scene.IsPass);
        // The win is saved as level info for Normal, difficulty 1, level 4.
        Assert.True(Singleton<PlayerInfoData>.Instance.GetLevelInfo(EGameType.Line, EGameMode.Normal, 1, 4) != null);
    }

    [Fact]
    public void Hint_LaysAndLocksTheNextLineFor25Coins_WithFewerCoinsNoCoinTipOpensAndCloses()
    {
        Play(EGameMode.Normal, 1, 3);
        // The returning player holds 50 coins. One hint lays line A, marked as a hint, for 25,
        // which leaves 25.
        Game.Tap("Button_prompt");
        Assert.Equal(new[] { 3, 2, 1, 0 }, Line(3));
        Assert.True(Scene.GetCell(3).IsHint);
        Assert.Equal(25, Singleton<PlayerInfoData>.Instance.coin);
        // Pressing the end of a hinted line does not erase it.
        Draw(3);
        Assert.Equal(new[] { 3, 2, 1, 0 }, Line(3));

        // The second hint lays B and spends the last 25. The third, at 0 coins, opens NoCoinTip
        // and lays nothing, so cell 10 stays alone.
        Game.Tap("Button_prompt");
        Game.Tap("Button_prompt");
        Assert.Equal(new[] { 4, 5, 6, 7, 11 }, Line(4));
        Assert.Equal(0, Singleton<PlayerInfoData>.Instance.coin);
        var tip = Node<Button>(Panel, "NoCoinTip").gameObject;
        Assert.True(tip.activeSelf);
        Game.Tap("Button_close_no_coin");
        Assert.False(tip.activeSelf);
        Assert.Single(Line(10));
    }

    [Fact]
    public void Undo_ErasesTheLastStartedLine()
    {
        Play(EGameMode.Normal, 1, 3);
        Draw(4, 5, 6);
        Draw(13, 14);
        // Undo removes 13,14, the line started last, and leaves the earlier 4,5,6.
        Game.Tap("Button_backStep");
        Assert.Equal(new[] { 13 }, Line(13));
        Assert.Equal(new[] { 4, 5, 6 }, Line(4));
        Game.Tap("Button_backStep");
        Assert.Equal(new[] { 4 }, Line(4));
    }

    [Fact]
    public void Menu_ContinueKeepsTheLines_RestartClearsThem_ChooseLevelAndHomeLeaveTheLevel()
    {
        Play(EGameMode.Normal, 1, 3);
        Draw(4, 5, 6);
        Game.Tap("Button_menu");
        Assert.True(Game.Panel<OptionPanel>().isOpened);
        Game.Tap("Button_continue");
        World.Until(() => Game.Panel<OptionPanel>().isClosed);
        Assert.Equal(new[] { 4, 5, 6 }, Line(4));

        Game.Tap("Button_menu");
        Game.Tap("Button_restart");
        Assert.Equal(new[] { 4 }, Line(4));

        Game.Tap("Button_menu");
        Game.Tap("Button_choose");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);

        // Enters again from the pack screen. BG/Button_home is an a/b path to the menu's home
        // button.
        Enter(EGameMode.Normal, 1, 3);
        Game.Tap("Button_menu");
        Game.Tap("BG/Button_home");
        World.Until(() => Game.Panel<HomePanel>().isOpened);
        Assert.False(Panel.isOpened);
    }

    [Fact]
    public void BackButtonAndEscape_ReturnToThePackScreenWithThePackOpen()
    {
        Play(EGameMode.Normal, 2, 1);
        Game.Tap("Button_back");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);
        // The pack the level came from is shown open on return: its row holds Text_lable_open.
        var pack = Game.Panel<DifficultyPanel>().gameobject.GetComponentsInChildren<Transform>().First(t => t.name == "Normal_2");
        Assert.Contains(pack.GetComponentsInChildren<Text>(), t => t.name == "Text_lable_open");

        Enter(EGameMode.Normal, 2, 1);
        // Escape does the same as the back button.
        StandIn.Key(KeyCode.Escape);
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        Assert.False(Panel.isOpened);
    }

    [Fact]
    public void LastLevelOfAPack_ShowsAllPassed_NextReturnsToThePackScreen()
    {
        Play(EGameMode.Normal, 1, 5);
        DrawSolution();
        WaitForResult();
        // The last level of the pack shows the all-passed board instead of the normal one.
        Assert.True(Node<RectTransform>(Panel, "all_level_pass").gameObject.activeSelf);
        Assert.False(Node<RectTransform>(Panel, "normal_level_pass").gameObject.activeSelf);
        string log = World.Log(() =>
        {
            Game.Tap("Button_next");
            World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        });
        Assert.False(Panel.isOpened);
        // The NEXT tap must not log a progression failure.
        Assert.DoesNotContain("progression Fail", log);
    }

    [Fact]
    public void EnoughExp_RaisesThePlayerLevel_TheResultPlaysTheLevelUp_HomeShowsIt()
    {
        Game.Start(EGameType.Line, Game.Returning());
        var player = Singleton<PlayerInfoData>.Instance;
        // One exp short of level 2: if level 2 needs 100, exp is 99, and the win tips it over.
        player.exp = MyTools.GetLevelRowData(2).reqExp - 1;
        Enter(EGameMode.Normal, 1, 3);
        DrawSolution();
        // The level-up sound plays before the result, which then shows level 2.
        World.Until(() => Playing("level_up"));
        Assert.Equal(2, player.level);
        WaitForResult();
        Assert.Equal("2", Node<Text>(Panel, "level_star_text").text);

        StandIn.Key(KeyCode.Escape);
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);
        Game.Tap("Button_back");
        Assert.Equal("2", Node<Text>(Game.Panel<HomePanel>(), "Text_lv").text);
    }

    [Fact]
    public void AtTheLastPlayerLevel_AWinStillShowsTheResult_HomeShowsAFullBar()
    {
        string dir = Game.Returning();
        Game.Start(EGameType.Line, dir);
        // The loop below adds each next level's reqExp until the player reaches 30, which relies
        // on level following exp.
        var player = Singleton<PlayerInfoData>.Instance;
        while (player.level < 30) player.exp += MyTools.GetLevelRowData(player.level + 1).reqExp;
        Enter(EGameMode.Normal, 1, 3);
        DrawSolution();
        WaitForResult();
        Assert.Equal(30, player.level);

        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1.5f);
        Assert.Equal("30", Node<Text>(Game.Panel<HomePanel>(), "Text_lv").text);
        Assert.Equal(1, Node<Slider>(Game.Panel<HomePanel>(), "Slider_exp").value);
    }

    [Fact]
    public void Hex_TheTabListsTheHexPacks_FirstHexWinUnlocksTheDailyChallenge_GoAndSeeShowsItsButtonAtHome()
    {
        Game.Start(EGameType.Line, Game.Returning());
        StandIn.Wait(1);
        TapAndWait("Button_play");
        TapAndWait("button_hex");
        var packs = Game.Panel<DifficultyPanel>().gameobject.GetComponentsInChildren<Button>().Select(b => b.name).ToList();
        // Hex packs appear as Hex_ plus their difficulty, in the order of the level data's keys.
        Assert.Equal(LineGamingScene.GetLevelDataInfoByMode(EGameMode.Hex).Keys.Select(d => "Hex_" + d), packs.Where(n => n.StartsWith("Hex_")));
        Assert.DoesNotContain(packs, n => n.StartsWith("Normal_"));
        TapAndWait("Hex_1");
        Game.Tap("Text_lable_open");
        World.Until(() => Scene.currentLevelRowData != null && Panel.isOpened);
        StandIn.Wait(1.5f);
        Assert.IsType<HexLineCell>(Scene.GetCell(0));

        Draw(0, 2);
        Assert.Single(Line(0));
        DrawSolution();
        Assert.True(Scene.IsPass);
        // The first hex win opens the unlock tip and sets EnableShowDailyChallenge.
        World.Until(() => Game.Panel<DailyUnlockTipPanel>().isOpened);
        WaitForResult();
        Assert.True(Singleton<PlayerInfoData>.Instance.EnableShowDailyChallenge);

        Game.Tap("button_go_and_see");
        World.Until(() => Game.Panel<HomePanel>().isOpened);
        var mask = Node<RectTransform>(Game.Panel<HomePanel>(), "Alpha_mask").gameObject;
        // After go and see, home shows a mask and clears it within 3 s, with the daily button
        // active at full scale.
        World.Until(() => mask.activeSelf);
        StandIn.Wait(3);
        Assert.False(mask.activeSelf);
        var daily = Node<Button>(Game.Panel<HomePanel>(), "Button_daily");
        Assert.True(daily.gameObject.activeInHierarchy);
        Assert.Equal(Vector3.one, daily.transform.localScale);
    }

    [Fact]
    public void FifthNormalWinWithoutHex_OpensNewModeTip_ItsButtonGoesToThePacks_ItsCloseStaysInTheLevel()
    {
        Play(EGameMode.Normal, 1, 3);
        foreach (bool close in new[] { true, false })
        {
            // Set on every pass so that the coming win is counted as the fifth normal win.
            Singleton<PlayerInfoData>.Instance.NormalPlayTime = 4;
            DrawSolution();
            World.Until(() => Game.Panel<NewModeTipPanel>().isOpened);
            WaitForResult();
            // The first pass closes the tip, stays in the level and then taps NEXT; the second
            // pass goes back to the packs.
            Game.Tap(close ? "button_close" : "BackToSelectButton");
            World.Until(() => Game.Panel<NewModeTipPanel>().isClosed);
            if (close)
            {
                Assert.True(Panel.isOpened);
                Game.Tap("Button_next");
            }
        }
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
    }

    [Fact]
    public void AWinReachingAPacksLevel_OpensEnableUnlockTip_GoAndSeeOpensThePackScreen()
    {
        Game.Start(EGameType.Line, Game.Returning());
        // The first pack whose unlock condition is of type 1, whose second value the loop below
        // uses as a player level.
        var pack = DifficultyPanel.Key2BigLevelDict.Values.First(p => p.unlockCondition[0] == 1);
        var player = Singleton<PlayerInfoData>.Instance;
        while (player.level < pack.unlockCondition[1] - 1) player.exp += MyTools.GetLevelRowData(player.level + 1).reqExp;
        // The loop brings the player one level below the pack's; exp one short of the next level
        // makes the coming win reach it.
        player.exp = MyTools.GetLevelRowData(player.level + 1).reqExp - 1;
        Enter(EGameMode.Normal, 1, 3);
        DrawSolution();
        World.Until(() => Game.Panel<EnableUnlockTipPanel>().isOpened);
        StandIn.Wait(1);
        Game.Tap("button_go_and_see");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(2);
        var row = Game.Panel<DifficultyPanel>().gameobject.GetComponentsInChildren<RectTransform>().First(t => t.name == (EGameMode)pack.mode + "_" + pack.index);
        Assert.True(row.anchoredPosition.y < 0);
        // The pack screen is scrolled so that the parent's y cancels the row's negative y, to one
        // decimal place.
        Assert.Equal(-row.anchoredPosition.y, ((RectTransform)row.parent).anchoredPosition.y, 1);
    }

    [Fact]
    public void RateBoard_OpensInBothVariants_NotOnceRated()
    {
        Play(EGameMode.Normal, 1, 2);
        var player = Singleton<PlayerInfoData>.Instance;
        // PlayTimeTrack 3 shows the first rate variant, 6 shows the second, and 6 with HasRated
        // shows none.
        foreach (var (track, rated, type) in new[] { (3, false, "Rate_Type_1"), (6, false, "Rate_Type_2"), (6, true, null) })
        {
            player.PlayTimeTrack = track;
            player.HasRated = rated;
            DrawSolution();
            WaitForResult();
            var rate = Game.Panel<RatePanel>();
            Assert.Equal(type != null, rate.isOpened);
            if (type != null)
            {
                Assert.True(Node<Transform>(rate, type).gameObject.activeSelf);
                Game.Tap("Button_thanks");
                World.Until(() => rate.isClosed);
            }
            // NEXT moves on to the following level, which the next pass wins.
            Game.Tap("Button_next");
        }
    }

    // Hint lays a level's lines one by one from its data, by the drawing rules.
    [Fact]
    public void EveryLevelOfBothModes_IsWonByItsLines()
    {
        Game.Start(EGameType.Line, Game.Returning());
        foreach (var mode in new[] { EGameMode.Normal, EGameMode.Hex })
        {
            // Entering one level builds the scene; CreatePass then loads each of the other levels
            // in place.
            Enter(mode, 1, 2);
            // Flattens the levels of every pack and skips the first.
            foreach (var level in LineGamingScene.GetLevelDataInfoByMode(mode).Values.SelectMany(pack => pack).Skip(1))
            {
                Scene.CreatePass(level.difficulty, level.index);
                StandIn.Wait(0.1f);
                // At most one hint per line, each of which must succeed; the loop stops as soon as
                // the level passes.
                for (int n = 0; n < level.lines.Count && !Scene.IsPass; n++) Assert.True(Scene.Hint());
                Assert.True(Scene.IsPass, mode + " " + level.key);
            }
            StandIn.Wait(2);
        }
    }

    // A pack copy whose Beginner 2 of both modes has 3 rows of 4 (cell = row * 4 + column): A 0,4,8,9  B 1,2,3,7  C 5,6,10,11
    [Fact]
    public void NonSquareBoard_IsFramedAndCentred_DrawnRestartedWonAndLeft()
    {
        string dir = Game.Returning();
        // Returning set streamingAssetsPath back to the project's own, so this copies the
        // unchanged pack and PackRoot then points into the copy.
        World.UseStreamingCopy(dir);
        foreach (string sheet in new[] { "line_level", "line_level_hexes" })
        {
            string file = World.PackRoot + "assets/wxlsxassets/" + sheet + ".asset.bundle", old = Md5(file);
            // Level 2 of each sheet gets a 3 by 4 board with three new lines, and the manifest is
            // given the edited file's hash.
            File.WriteAllText(file, File.ReadAllText(file).Replace("\"index\":2,\"row2column\":{\"x\":3,\"y\":3}", "\"index\":2,\"row2column\":{\"x\":3,\"y\":4}")
                .Replace("[{\"list\":[0,3,6]},{\"list\":[7,4,1]},{\"list\":[2,5,8]}]", "[{\"list\":[0,4,8,9]},{\"list\":[1,2,3,7]},{\"list\":[5,6,10,11]}]"));
            File.WriteAllText(World.PackRoot + "bundle_resources", File.ReadAllText(World.PackRoot + "bundle_resources").Replace(old, Md5(file)));
        }
        Game.Start(EGameType.Line, dir, StandIn.streamingAssetsPath);
        Enter(EGameMode.Normal, 1, 2);
        var frame = Scene.CellParent.Find("CellBg").GetComponent<SpriteRenderer>().size;
        // The frame of the 3-row, 4-column board is wider than it is tall.
        Assert.True(frame.x > frame.y);
        Draw(1, 2, 3);
        Game.Tap("Button_menu");
        Game.Tap("Button_restart");
        // Restart clears B, which was drawn from 1 to 3, and leaves 3 alone.
        Assert.Equal(new[] { 3 }, Line(3));
        DrawSolution();
        Assert.True(Scene.IsPass);
        WaitForResult();
        Game.Tap("Button_next");
        // NEXT loads level 3, whose board has a cell 15 again.
        Assert.Equal(15, Scene.GetCell(15).index);

        Enter(EGameMode.Hex, 1, 2);
        var xs = Enumerable.Range(0, 12).Select(i => Scene.GetCell(i).transform.position.x).ToList();
        // When the minimum and maximum of the 12 x positions add up to about 0, to three decimals,
        // the hex board is centred.
        Assert.Equal(0, xs.Min() + xs.Max(), 3);
    }

    /// <summary>
    /// The lowercase hex MD5 of the file, the form that is replaced in the manifest.
    /// </summary>
    static string Md5(string file) => System.Convert.ToHexString(System.Security.Cryptography.MD5.HashData(File.ReadAllBytes(file))).ToLower();

    [Fact]
    public void ResultIcon_TapOpensTheResultLink()
    {
        Play(EGameMode.Normal, 1, 1);
        DrawSolution();
        WaitForResult();
        Game.Tap("button_icon");
        Assert.Equal("https://games.example/result/", StandIn.lastOpenedURL);
    }
}
