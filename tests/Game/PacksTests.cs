/*
 * UI tests for the difficulty (pack) screen. Each test seeds the shared PlayerInfoData singleton
 * or PlayerPrefs before a start through StartReturning, taps through panels by node name, and
 * checks lock images, level cell states, coin texts and medal rows. Pack, Locked and Cells read
 * the DifficultyPanel row hierarchy. CannotUnlock is shared by the level-locked and coin-locked
 * tests, and WinBeginnerByHints drives a Line level to a win with hints. Restart starts again on
 * the directory StartReturning returned, so values stored by one start are read back by the next.
 */
using System.Collections.Generic;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class PacksTests
{
    /// <summary>
    /// Evaluated on every access rather than cached, so it never holds an instance fetched before a
    /// Restart.
    /// </summary>
    static PlayerInfoData Player => Singleton<PlayerInfoData>.Instance;

    /// <summary>
    /// Same game type and directory as the earlier start, then one second before the next tap.
    /// </summary>
    static void Restart(EGameType type, string dir)
    {
        Game.Start(type, dir);
        StandIn.Wait(1);
    }

    /// <summary>
    /// Pack rows are named by mode and index, such as "Normal_3", under the scroll content of the
    /// DifficultyPanel.
    /// </summary>
    static Transform Pack(string name) => Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content/" + name);
    /// <summary>
    /// Reads activeSelf, so the lock counts even while a parent of the row is hidden.
    /// </summary>
    static bool Locked(string pack) => Pack(pack).Find("Image_lock").gameObject.activeSelf;

    // The first five level cells of an expanded pack: "new", "open" (passed) or "closed".
    static List<string> Cells(string pack) => Pack(pack).Find("Scroll_level/Content").Cast<Transform>().Select(c =>
        c.Find("Image_widget").gameObject.activeSelf ? "new" : c.Find("Text_lable_open").gameObject.activeSelf ? "open" : "closed").Take(5).ToList();

    // Packs with an unlock condition open through the unlock_<mode>_<index> key, which the unlock
    // panels write and both the pack rows and the medal screen read.
    [Fact]
    public void LockedPacks_OpenByTheirUnlockKey_BuyingOneShowsItsLevelsAndMedal()
    {
        StartReturning(EGameType.Line, () =>
        {
            PlayerPrefs.SetInt("unlock_1_3", 1);
            // Exactly the 300 price shown on the buy button, so the purchase leaves 0 coins.
            Singleton<PlayerInfoData>.Instance.coin = 300;
        });
        TapAndWait("Button_play");
        // Kept as a reference and read again after the purchase to see the same rows change.
        var content = Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content");
        Assert.False(content.Find("Normal_3/Image_lock").gameObject.activeSelf);

        // Normal_4 has no unlock key set, so tapping it opens the coin unlock panel.
        TapAndWait("Normal_4");
        var unlock = Game.Panel<LevelUnlockCoinPanel>();
        Assert.True(unlock.isOpened);
        Assert.Equal("300", Node(unlock, "text_buy").GetComponent<Text>().text);
        TapAndWait("button_buy_level");
        Assert.True(unlock.isClosed);
        Assert.Equal(0, Singleton<PlayerInfoData>.Instance.coin);
        Assert.Equal(1, PlayerPrefs.GetInt("unlock_1_4"));
        Assert.False(content.Find("Normal_4/Image_lock").gameObject.activeSelf);
        // An unlocked pack lists its five level cells.
        Assert.Equal(5, content.Find("Normal_4/Scroll_level/Content").childCount);
        TapAndWait("Text_lable_open");
        // Polls until the scene has loaded a level row and the playing panel is open.
        World.Until(() => WEntry.instance.GetLogic<LineGamingScene>().currentLevelRowData != null && Game.Panel<LineGamingPanel>().isOpened);
        StandIn.Wait(1);
        // The 0 coins left after the purchase carry into the play screen.
        Assert.Equal("0", Node(Game.Panel<LineGamingPanel>(), "Text_coin").GetComponent<Text>().text);
        TapAndWait("Button_back");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);

        TapAndWait("Button_back");
        Assert.Equal("0", Node(Game.Panel<HomePanel>(), "Text_home_coin").GetComponent<Text>().text);
        TapAndWait("Button_data");
        // Four rows because Normal_3 and Normal_4 are now open; entering a level without winning
        // leaves each at 0/5 and 00:00.
        Assert.Equal(new[] { "Beginner 0/5 00:00", "Easy 0/5 00:00", "Medium 0/5 00:00", "Hard 0/5 00:00" }, MedalRows());
    }

    // A locked pack tapped: its unlock panel shows text on a button that cannot be tapped; close leaves it locked.
    static void CannotUnlock<T>(string pack, string button, string label, string text) where T : WPanel
    {
        // Precondition: the pack starts locked.
        Assert.True(Locked(pack));
        TapAndWait(pack);
        var unlock = Game.Panel<T>();
        Assert.True(unlock.isOpened);
        Assert.Equal(text, TextOf(unlock, label));
        // The button is present but not interactable.
        Assert.False(Node(unlock, button).GetComponent<Button>().interactable);
        TapAndWait("button_close");
        Assert.True(unlock.isClosed);
        // Closing the panel leaves the lock unchanged.
        Assert.True(Locked(pack));
    }

    /// <summary>
    /// Normal_3 needs player level 3; level 2 shows progress "2/3" instead of an unlock button.
    /// </summary>
    [Fact]
    public void LevelLockedPack_BelowItsLevelCannotUnlock_AtItUnlocksAndStaysOpenAfterANewStart()
    {
        // The directory is kept so the same save is reused by both restarts below.
        string dir = StartReturning(EGameType.Line, () => Player.level = 2);
        TapAndWait("Button_play");
        CannotUnlock<LevelUnlockLevelPanel>("Normal_3", "button_level", "button_level_text", "Level 2/3");

        // Set on the live player, then a new start on the same directory rebuilds the pack screen
        // from it.
        Player.level = 3;
        Restart(EGameType.Line, dir);
        TapAndWait("Button_play");
        // Reaching the level does not open the pack by itself; it opens only through the UNLOCK
        // button.
        Assert.True(Locked("Normal_3"));
        TapAndWait("Normal_3");
        var unlock = Game.Panel<LevelUnlockLevelPanel>();
        Assert.Equal("UNLOCK", TextOf(unlock, "button_level_text"));
        TapAndWait("button_level");
        Assert.True(unlock.isClosed);
        Assert.False(Locked("Normal_3"));
        // A newly opened pack shows its first level as NEW and the rest closed.
        Assert.Equal(new[] { "new", "closed", "closed", "closed", "closed" }, Cells("Normal_3"));

        Restart(EGameType.Line, dir);
        TapAndWait("Button_play");
        Assert.False(Locked("Normal_3"));
        // Normal_4 is the coin-locked pack, so it stays locked.
        Assert.True(Locked("Normal_4"));
        TapAndWait("Button_back");
        TapAndWait("Button_data");
        // Only the names are compared: three rows for the three open packs.
        Assert.Equal(new[] { "Beginner", "Easy", "Medium" }, MedalRows().Select(r => r.Split(' ')[0]));
    }

    [Fact]
    public void CoinLockedPack_TooFewCoinsCannotBuy_CloseLeavesItLocked()
    {
        // One coin below the 300 price.
        StartReturning(EGameType.Line, () => Player.coin = 299);
        TapAndWait("Button_play");
        CannotUnlock<LevelUnlockCoinPanel>("Normal_4", "button_buy_level", "text_buy", "300");
        // The failed buy spends nothing.
        Assert.Equal(299, Player.coin);
    }

    // Levels 1 and 2 passed: they show open, 3 is NEW, the rest closed; a closed one does not start.
    [Fact]
    public void ExpandedPack_ShowsPassedNewAndClosedLevels_AClosedOneCannotBeEntered()
    {
        StartReturning(EGameType.Line, () =>
        {
            // Arguments are game type, mode, pack number, level and best time in seconds; pack 2
            // is the Normal_2 row.
            Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 2, 1, 30);
            Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 2, 2, 50);
        });
        TapAndWait("Button_play");
        TapAndWait("Normal_2");
        Assert.Equal(new[] { "open", "open", "new", "closed", "closed" }, Cells("Normal_2"));

        // Renames the fourth cell (index 3, level 4), which is closed, so the tap can find it by a
        // unique name.
        Pack("Normal_2").Find("Scroll_level/Content").GetChild(3).name = "closed_level";
        TapAndWait("closed_level");
        Assert.True(Game.Panel<DifficultyPanel>().isOpened);
        // Still on the pack screen and in the "main" scene, so no level was entered.
        Assert.Equal("main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Easy: best times 119 s and 120 s, shown as their average rounded up to whole seconds.
    [Theory]
    [InlineData(EGameType.Line, 5)]
    [InlineData(EGameType.Pipe, 50)]
    [InlineData(EGameType.Tangram, 100)]
    public void Medals_ShowPerOpenPackLevelsPassedAndAverageBestTime(EGameType type, int count)
    {
        // The counts are the levels per pack for each game type: 5, 50 and 100.
        StartReturning(type, () =>
        {
            // Average of 119 and 120 is 119.5, rounded up to 120 s and shown as "2:00"; a pack
            // with no passes shows "00:00".
            Player.UpdateLevelInfo(type, EGameMode.Normal, 2, 1, 119);
            Player.UpdateLevelInfo(type, EGameMode.Normal, 2, 2, 120);
        });
        TapAndWait("Button_data");
        Assert.Equal(new[] { "Beginner 0/" + count + " 00:00", "Easy 2/" + count + " 2:00" }, MedalRows());
        // The mode selector on the medal panel is shown only for Line.
        Assert.Equal(type == EGameType.Line, Node(Game.Panel<MedalPanel>(), "Parent_select_mode").gameObject.activeSelf);
    }

    static void UntilOpened(WPanel panel)
    {
        // Waits for the panel and for the loading overlay to close, then two more seconds for
        // transitions.
        World.Until(() => panel.isOpened && Game.Panel<WOtherLoadingPanel>().isClosed);
        StandIn.Wait(2);
    }

    // From the pack screen: Beginner's NEW level (Line), won with hints (coins 25 each), the result played
    // out, NEXT, then back to the pack screen. Returns the hints taken.
    static int WinBeginnerByHints(int index)
    {
        // Fetched before the level starts so UntilOpened can wait on it twice.
        var playing = Game.Panel<LineGamingPanel>();
        TapAndWait("Normal_1");
        // Image_widget is shown only on the NEW cell, so this enters the next unpassed level.
        TapAndWait("Image_widget");
        UntilOpened(playing);
        int hints = 0;
        // GetLevelInfo stays null until the level is recorded as passed; hints are tapped until
        // then, capped at 20, and the count is returned for the 25-coin cost.
        for (; hints < 20 && Player.GetLevelInfo(EGameType.Line, EGameMode.Normal, 1, index) == null; hints++) Game.Tap("Button_prompt");
        WaitForResult();
        // NEXT opens the following level in the same playing panel before backing out.
        TapAndWait("Button_next");
        UntilOpened(playing);
        TapAndWait("Button_back");
        UntilOpened(Game.Panel<DifficultyPanel>());
        return hints;
    }

    // Pipe and Tangram wins on these screens: PipePlayTests and TangramPlayTests.
    [Fact]
    public void AWin_ShowsTheLevelPassedAndOpensTheNext_AndCountsInTheMedals()
    {
        // Level 1 already passed makes level 2 the NEW one; 400 coins covers up to 16 hints at 25
        // each.
        StartReturning(EGameType.Line, () => { Player.coin = 400; Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 1, 1, 30); });
        TapAndWait("Button_play");
        WinBeginnerByHints(2);
        Assert.Equal(new[] { "open", "open", "new", "closed", "closed" }, Cells("Normal_1"));

        TapAndWait("Button_back");
        TapAndWait("Button_data");
        // Two levels passed, with an average time under a minute, shown as "0:ss".
        Assert.Matches(@"^Beginner 2/5 0:\d\d$", MedalRows()[0]);
    }

    // One exp short of level 2: the win levels up and its award of 10 coins shows on home; home, the
    // player-level panel, the pack and the medal show the same after a new start.
    [Fact]
    public void LevelUp_GrantsItsAward_HomeShowsLevelExpAndCoins_AllKeptAcrossAStart()
    {
        string medal = null;
        // With exp at 39, the win takes the player to level 2.
        string dir = StartReturning(EGameType.Line, () => { Player.coin = 400; PlayerPrefs.SetInt("exp", 39); Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 1, 1, 30); });
        TapAndWait("Button_play");
        // Example: 4 hints gives 400 - 100 + 10 = 310 coins.
        int coins = 400 - 25 * WinBeginnerByHints(2) + 10;
        Assert.Equal(2, Player.level);
        Assert.Equal(coins, Player.coin);
        TapAndWait("Button_back");
        var home = Game.Panel<HomePanel>();
        // Runs twice, first on the live session and then after a Restart, so each check must hold
        // across a new start.
        foreach (var _ in new[] { 0, 1 })
        {
            Assert.Equal("2", TextOf(home, "Text_lv"));
            // Compared to three decimal places.
            Assert.Equal(9f / 60, Node(home, "Slider_exp").GetComponent<Slider>().value, 3);
            Assert.Equal(coins.ToString(), TextOf(home, "Text_home_coin"));
            TapAndWait("Text_lv");
            Assert.Equal("2", TextOf(Game.Panel<LevelPanel>(), "Text_level_info"));
            TapAndWait("Button_ok");
            TapAndWait("Button_play");
            TapAndWait("Normal_1");
            Assert.Equal(new[] { "open", "open", "new", "closed", "closed" }, Cells("Normal_1"));
            TapAndWait("Button_back");
            TapAndWait("Button_data");
            // The first pass records the Beginner row, and the second compares the restarted
            // game's row to it.
            Assert.Equal(medal ??= MedalRows()[0], MedalRows()[0]);
            Restart(EGameType.Line, dir);
            // Fetched again because the restart reopens the home panel.
            home = Game.Panel<HomePanel>();
        }
    }
}
