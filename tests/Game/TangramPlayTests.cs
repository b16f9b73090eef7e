/*
 * Plays Tangram levels through simulated touches. It checks where pieces sit, what undo, hint and
 * the menu do, how Next moves through levels and packs, and what progress is saved. The helpers
 * build on each other: StartTangram reaches home, EnterLevel or Enter opens a level, and Loaded
 * waits for it. Place and Drag move pieces, while InTray and Placed read a piece's state, position
 * and scale. Win places every piece and waits for the result. Each test begins with StartTangram.
 */
using System.Collections.Generic;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class TangramPlayTests
{
    /// <summary>
    /// These properties look up the panel, the scene logic and the piece list on every read, so
    /// after a restart or a level change they follow the new objects.
    /// </summary>
    static TangramMainPanel Board => Game.Panel<TangramMainPanel>();
    static TangramGamingPanel Hud => Game.Panel<TangramGamingPanel>();
    static TangramGamingScene Scene => WEntry.instance.GetManager<SceneManager>().GetLogic<TangramGamingScene>();
    static List<TangramComponent> Pieces => Board.TangramComponentList;
    /// <summary>
    /// The setter writes straight to the saved player data, which gives a test a known coin count
    /// before it enters a level.
    /// </summary>
    static int Coins { get => Singleton<PlayerInfoData>.Instance.coin; set => Singleton<PlayerInfoData>.Instance.coin = value; }

    // A returning Tangram player who passed pack 1 level 1 (or a new one), on the home screen.
    static string StartTangram(bool returning = true, string dir = null)
    {
        // A given dir is kept, so a second call with an earlier directory restarts with that
        // player's saved progress.
        dir ??= returning ? Game.Returning() : World.Reset();
        // A returning call writes this record before Start every time, including restarts with an
        // existing dir.
        if (returning) Singleton<PlayerInfoData>.Instance.UpdateLevelInfo(EGameType.Tangram, EGameMode.Normal, 1, 1, 5);
        Game.Start(EGameType.Tangram, dir);
        StandIn.Wait(1);
        return dir;
    }



    // Play, the pack, then the level's button on the pack screen.
    static void EnterLevel(int pack, int level)
    {
        TapAndWait("Button_play");
        TapAndWait("Normal_" + pack);
        TapLevel(pack, level);
    }

    /// <summary>
    /// The search starts at the parent, so it skips the level button itself and matches each level
    /// to the pack button that contains it.
    /// </summary>
    static IEnumerable<Button> Levels(int pack) => Game.Panel<DifficultyPanel>().gameobject.GetComponentsInChildren<Button>()
        .Where(b => b.name.StartsWith("level_component") && b.transform.parent.GetComponentInParent<Button>().name == "Normal_" + pack);

    static void TapLevel(int pack, int level)
    {
        // Picks the button whose open label shows the level number; First throws if no button
        // matches.
        var button = Levels(pack).First(b => b.transform.Find("Text_lable_open").GetComponent<Text>().text == level.ToString());
        StandIn.Tap(ScreenPoint((RectTransform)button.transform));
        Loaded(pack, level);
    }

    // a level loads on the wall clock (the loading panel times itself, on top till it closes); the pieces take input half a second after they show
    static void Loaded(int pack, int level)
    {
        // All of these must hold at once: the scene reports this pack and level, the board is
        // open, it has at least one piece, and the loading panel is closed. The wait gives up
        // after 30.
        World.Until(() => (Scene.CurDifficulty, Scene.CurLevel) == (pack, level) && Board.isOpened && Pieces.Count > 0 && Game.Panel<WOtherLoadingPanel>().isClosed, 30);
        StandIn.Wait(1);
    }

    // the middle of a piece's outline, where a piece lifted from the tray sits under the finger
    static Vector2 Centre(TangramComponent piece)
    {
        var points = piece.gameObject.GetComponent<PolygonCollider2D>().points;
        // Halves the sums of the bounding box's extremes. For example, x from -40 to 120 and y
        // from 0 to 80 give (40, 40).
        return new Vector2(points.Max(p => p.x) + points.Min(p => p.x), points.Max(p => p.y) + points.Min(p => p.y)) / 2;
    }

    // the finger down, over, up; then the time a piece takes back to the tray, less than the put sound lasts
    static void Drag(Vector2 from, Vector2 to)
    {
        StandIn.Press(from);
        StandIn.Frame();
        StandIn.Move(to);
        StandIn.Frame(3);
        StandIn.Release();
        StandIn.Wait(0.25f);
    }

    // Panel_bottom spans the screen, so a piece's anchored position is its origin's screen point.
    static void Place(TangramComponent piece, Vector2 off = default) => Drag(piece.SmallPos, piece.TipPos + Centre(piece) + off);

    static bool InTray(TangramComponent piece) =>
        piece.CurTangramState == TangramComponent.TangramState.Bottom && piece.rectTf.anchoredPosition == (Vector2)piece.SmallPos && piece.rectTf.localScale.x == 0.2f;

    static bool Placed(TangramComponent piece) =>
        piece.CurTangramState == TangramComponent.TangramState.Stage && piece.rectTf.anchoredPosition == piece.TipPos && piece.rectTf.localScale.x == 1;

    static bool ResultShown => Node<Transform>(Hud, "balance_parent").gameObject.activeInHierarchy;

    [Fact]
    public void GuideLevel_NewPlayer_FingerLeadsEachPieceToItsPlace_UndoAndHintOff_PlacingWins()
    {
        StartTangram(returning: false);
        EnterLevel(1, 1);
        Assert.True(Game.Panel<TangramGuidePanel>().isOpened);
        var finger = Node<Image>(Game.Panel<TangramGuidePanel>(), "Image_finger").rectTransform;
        Assert.Equal(2, Pieces.Count);

        foreach (var piece in Pieces)
        {
            Assert.True(finger.gameObject.activeInHierarchy);
            var seen = new List<Vector2>();
            // Eight samples a quarter second apart cover two seconds of the finger's movement.
            for (int i = 0; i < 8; i++) { StandIn.Wait(0.25f); seen.Add(finger.anchoredPosition); }
            Vector2 a = piece.SmallPos, b = piece.TipPos;
            // The cross product of b - a and p - a equals |b - a| times p's distance from the line
            // through a and b, so every sample must lie within 1 unit of that line.
            Assert.All(seen, p => Assert.True(Mathf.Abs((b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x)) < 1 * (b - a).magnitude));
            // The finger must also travel along the line: some sample lies beyond 70% of the way
            // from tray to place, and some lies within 30% of the tray.
            Assert.True(seen.Max(p => (p - a).magnitude) > 0.7f * (b - a).magnitude && seen.Min(p => (p - a).magnitude) < 0.3f * (b - a).magnitude);

            // In the guide level, hint and undo do nothing and cost nothing, so a new player keeps
            // 50 coins.
            Game.Tap("Button_prompt");
            Game.Tap("Button_backStep");
            Assert.Equal(50, Coins);
            Place(piece);
            Assert.True(Placed(piece));
        }
        StandIn.Wait(3);
        Assert.False(finger.gameObject.activeInHierarchy);
        Assert.True(ResultShown);
        Assert.NotNull(Singleton<PlayerInfoData>.Instance.GetLevelInfo(EGameType.Tangram, EGameMode.Normal, 1, 1));
    }

    [Fact]
    public void NormalLevel_TrayAtAFifth_DragFullSize_SnapsNearItsPlaceWithSound_ElsewhereBack_AllPlacedWins()
    {
        StartTangram();
        EnterLevel(1, 2);
        Assert.False(Game.Panel<TangramGuidePanel>().isOpened);
        var piece = Pieces[0];
        // Every piece starts in the tray at a fifth of its size.
        Assert.All(Pieces, p => Assert.True(InTray(p)));

        StandIn.Press(piece.SmallPos);
        StandIn.Frame();
        StandIn.Move(new Vector2(400, 700));
        StandIn.Frame(3);
        // Once lifted, the piece is full size with its Centre under the finger.
        Assert.Equal(1, piece.rectTf.localScale.x);
        Assert.Equal(new Vector2(400, 700) - Centre(piece), piece.rectTf.anchoredPosition);
        StandIn.Release();
        StandIn.Wait(0.5f);
        // Dropped far from its place, the piece goes back to the tray.
        Assert.True(InTray(piece));

        float exp = Singleton<PlayerInfoData>.Instance.exp;
        // An offset of (25, -25), about 35 units, still snaps the piece to TipPos and starts the
        // put sound.
        Place(piece, new Vector2(25, -25));
        Assert.True(Placed(piece));
        Assert.Contains(WEntry.instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "tangram_put");
        Assert.False(ResultShown);
        Place(Pieces[1]);
        StandIn.Wait(4);
        Assert.True(ResultShown);
        // Winning the level adds exactly 5 experience.
        Assert.Equal(exp + 5, Singleton<PlayerInfoData>.Instance.exp);
        Assert.True(Node<Slider>(Hud, "Img_bar_slider").value > 0);
        Assert.True(Node<Button>(Hud, "Button_next").IsInteractable());
        Assert.Equal("NEXT", Node<Text>(Hud, "Button_next_text").text);
    }

    [Fact]
    public void Undo_Hint_Menu_AndBackToThePack()
    {
        StartTangram();
        // A hint costs 25 coins. With 30 coins the first hint goes through and leaves 5, and the
        // second hint then places nothing.
        Coins = 30;
        EnterLevel(1, 2);
        var piece = Pieces[0];
        Place(piece);
        // Undo returns the last placed piece to the tray.
        Game.Tap("Button_backStep");
        Assert.True(InTray(piece));

        Game.Tap("Button_prompt");
        Assert.Equal(5, Coins);
        Assert.True(Placed(piece) && Pieces[0].BIsTiped);
        Game.Tap("Button_prompt");
        Assert.True(InTray(Pieces[1]));

        Game.Tap("Button_menu");
        Assert.True(Game.Panel<OptionPanel>().isOpened);
        // The menu hides the tray panel, and Continue shows it again.
        Assert.False(Board.Panel_bottom.gameObject.activeInHierarchy);
        Game.Tap("Button_continue");
        Assert.True(Board.Panel_bottom.gameObject.activeInHierarchy);

        Game.Tap("Button_menu");
        Game.Tap("Button_restart");
        // Restart reloads the same level with every piece back in the tray.
        Loaded(1, 2);
        Assert.True(InTray(Pieces[0]) && InTray(Pieces[1]));

        Game.Tap("Button_menu");
        Game.Tap("Button_choose");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);
        Assert.True(Game.Panel<DifficultyPanel>().isOpened);
        // Choose from the menu leads back to pack 1's list of 100 level buttons; the HUD's back
        // button, below, does the same.
        Assert.Equal(100, Levels(1).Count());

        TapLevel(1, 2);
        Game.Tap("Button_back");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);
        Assert.True(Game.Panel<DifficultyPanel>().isOpened);
        Assert.Equal(100, Levels(1).Count());

        TapLevel(1, 2);
        Game.Tap("Button_menu");
        Game.Tap("Button_home");
        World.Until(() => Game.Panel<HomePanel>().isOpened);
        Assert.True(Board.isClosed && Hud.isClosed);
        // Level 2 was never won, so no record exists for it.
        Assert.Null(Singleton<PlayerInfoData>.Instance.GetLevelInfo(EGameType.Tangram, EGameMode.Normal, 1, 2));
    }

    static void Win()
    {
        // Each piece is dropped at its place with no offset. The result panel and an interactable
        // Next button mark the end of the win.
        foreach (var piece in Pieces.ToList()) Place(piece);
        World.Until(() => ResultShown);
        World.Until(() => Node<Button>(Hud, "Button_next").IsInteractable());
        StandIn.Wait(0.5f);
    }

    // what LevelComponent's tap does, for a level far down a pack's list
    static void Enter(int pack, int level)
    {
        // Levels count from 1 and the data list from 0, so level 100 is entry 99. This reaches
        // levels far down a pack's list without tapping them.
        MyTools.EnterLevel(TangramGamingScene.diff2levelDataListDict[pack][level - 1], EGameType.Tangram, EGameMode.Normal);
        Loaded(pack, level);
    }

    static void Next(int pack, int level)
    {
        Game.Tap("Button_next");
        Loaded(pack, level);
    }

    [Fact]
    public void Next_ToTheNextLevel_AfterLevel100TheNextPack_AfterPack5Pack1_PassesShownAndKept()
    {
        string dir = StartTangram();
        EnterLevel(1, 2);
        Win();
        // all_level_pass stays hidden until the last level of the last pack is won.
        Assert.False(Node<Transform>(Hud, "all_level_pass").gameObject.activeSelf);
        Next(1, 3);
        Assert.Equal("3", Node<Text>(Hud, "Text_level").text);

        Enter(1, 100);
        Win();
        // Level 100 ends pack 1, so Next opens pack 2 level 1, whose title is Easy.
        Next(2, 1);
        Assert.Equal("Easy", Node<Text>(Hud, "Text_title").text);

        Enter(5, 100);
        Assert.Equal(4, Pieces.Count);
        Win();
        Assert.True(Node<Transform>(Hud, "all_level_pass").gameObject.activeSelf);
        // After pack 5 level 100, Next wraps to pack 1 level 1, which opens the guide.
        Next(1, 1);
        Assert.True(Game.Panel<TangramGuidePanel>().isOpened);

        Game.Tap("Button_back");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);
        StandIn.Wait(1);
        var levels = Levels(1).ToList();
        // Levels 1, 2 and 100 show as passed without the widget. Level 3, reached by Next but not
        // won, shows the widget, and level 4 is still closed.
        Assert.All(new[] { 0, 1, 99 }, i => Assert.True(levels[i].transform.Find("Image_bg_open").gameObject.activeSelf && !levels[i].transform.Find("Image_widget").gameObject.activeSelf));
        Assert.True(levels[2].transform.Find("Image_widget").gameObject.activeSelf);
        Assert.True(levels[3].transform.Find("Image_bg_close").gameObject.activeSelf);

        TapAndWait("Button_back");
        TapAndWait("Button_data");
        // The data screen counts three passed levels in Beginner and none in Easy, each row with a
        // time. A restart with the same directory shows the same rows.
        Assert.Matches(@"^Beginner 3/100 \d+:\d\d,Easy 0/100 00:00$", string.Join(",", MedalRows()));
        StartTangram(dir: dir);
        TapAndWait("Button_data");
        Assert.Matches(@"^Beginner 3/100 \d+:\d\d,Easy 0/100 00:00$", string.Join(",", MedalRows()));
    }

    [Fact]
    public void Snap_OnlyWithinItsDistance_APlacedPieceLiftsOffTheBoardKeepingItsGrip_AndLeavesThePlacedSet()
    {
        StartTangram();
        EnterLevel(1, 2);
        var (piece, other) = (Pieces[0], Pieces[1]);
        // An offset of (0, 41) is just beyond snapping and sends the piece back, while (28, -28),
        // about 39.6 units, still snaps, so the limit lies between the two.
        Place(piece, new Vector2(0, 41));
        Assert.True(InTray(piece));
        Place(piece, new Vector2(28, -28));
        Assert.True(Placed(piece));

        // Grabbing a placed piece away from its origin keeps that grip. The piece stays put on
        // press and then moves by the finger's 300 units, rather than jumping its Centre under the
        // finger.
        Vector2 grip = piece.TipPos + new Vector2(20, 100);
        StandIn.Press(grip);
        StandIn.Frame();
        Assert.Equal(piece.TipPos, piece.rectTf.anchoredPosition);
        StandIn.Move(grip + new Vector2(0, 300));
        StandIn.Frame(3);
        Assert.Equal(piece.TipPos + new Vector2(0, 300), piece.rectTf.anchoredPosition);
        StandIn.Release();
        StandIn.Wait(0.25f);
        // Released far from its place, the piece goes back to the tray and no longer counts toward
        // the win.
        Assert.True(InTray(piece));

        Place(other);
        StandIn.Wait(2);
        Assert.False(Scene.BIsSuccess);
        // The press lands on the now empty tray spot and moves nothing, so other stays placed.
        Drag(other.SmallPos, new Vector2(400, 700));
        Assert.True(Placed(other));
        Place(piece);
        StandIn.Wait(2);
        Assert.True(Scene.BIsSuccess);
    }

    [Fact]
    public void Hint_SkipsPlacedPieces_AndClearsUndo_GuideLocksTheOtherPieces_LeftMidStepItsTweensStop()
    {
        StartTangram();
        // Level 50 has at least four pieces.
        Enter(1, 50);
        var (first, second) = (Pieces[0], Pieces[1]);
        Place(first);
        // The hint skips the placed first piece and places the second. Undo afterwards does not
        // take back the first piece, so the hint left nothing to undo.
        Game.Tap("Button_prompt");
        Assert.True(Placed(second) && second.BIsTiped);
        Game.Tap("Button_backStep");
        Assert.True(Placed(first));
        Assert.True(InTray(Pieces[2]) && InTray(Pieces[3]));

        Game.Tap("Button_home");
        World.Until(() => Game.Panel<HomePanel>().isOpened);
        StandIn.Wait(1);
        EnterLevel(1, 1);
        StandIn.Wait(1);
        // In the guide, only the piece the finger points at can move. Pieces[1] returns to the
        // tray, while Pieces[0] is placed.
        Place(Pieces[1]);
        Assert.True(InTray(Pieces[1]));
        Place(Pieces[0]);
        Assert.True(Placed(Pieces[0]));

        var finger = Node<Image>(Game.Panel<TangramGuidePanel>(), "Image_finger").rectTransform;
        // Leaving the guide in the middle of a step must freeze the finger and log no DOTween
        // message.
        string log = World.Log(() => { Game.Tap("Button_back"); World.Until(() => Game.Panel<DifficultyPanel>().isOpened); StandIn.Wait(1); });
        Vector2 at = finger.anchoredPosition;
        StandIn.Wait(0.5f);
        Assert.Equal(at, finger.anchoredPosition);
        Assert.DoesNotContain("DOTween", log);
    }
}
