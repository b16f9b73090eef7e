using System;
using System.Collections.Generic;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class PacksTests
{
    static PlayerInfoData Player => Singleton<PlayerInfoData>.Instance;

    // A returning player of the flavour (prefs set before the start reads them), home buttons popped in.
    static string StartReturning(EGameType type, Action prefs = null)
    {
        string dir = Game.Returning();
        prefs?.Invoke();
        Restart(type, dir);
        return dir;
    }

    static void Restart(EGameType type, string dir)
    {
        Game.Start(type, dir);
        StandIn.Wait(1);
    }

    static void Tap(string node)
    {
        Game.Tap(node);
        StandIn.Wait(1);
    }

    static Transform Pack(string name) => Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content/" + name);
    static bool Locked(string pack) => Pack(pack).Find("Image_lock").gameObject.activeSelf;

    // The first five level cells of an expanded pack: "new", "open" (passed) or "closed".
    static List<string> Cells(string pack) => Pack(pack).Find("Scroll_level/Content").Cast<Transform>().Select(c =>
        c.Find("Image_widget").gameObject.activeSelf ? "new" : c.Find("Text_lable_open").gameObject.activeSelf ? "open" : "closed").Take(5).ToList();

    static List<string> MedalRows() => Node(Game.Panel<MedalPanel>(), "Scroll View/Viewport/Content").Cast<Transform>()
        .Where(r => r.gameObject.activeSelf)
        .Select(r => r.Find("Text_level").GetComponent<Text>().text + " " + r.Find("Image_level_bg/Text_level_rate").GetComponent<Text>().text
            + " " + r.Find("Image_time_bg/Text_time_rate").GetComponent<Text>().text).ToList();

    // A locked pack tapped: its unlock panel shows text on a button that cannot be tapped; close leaves it locked.
    static void CannotUnlock<T>(string pack, string button, string label, string text) where T : WPanel
    {
        Assert.True(Locked(pack));
        Tap(pack);
        var unlock = Game.Panel<T>();
        Assert.True(unlock.isOpened);
        Assert.Equal(text, TextOf(unlock, label));
        Assert.False(Node(unlock, button).GetComponent<Button>().interactable);
        Tap("button_close");
        Assert.True(unlock.isClosed);
        Assert.True(Locked(pack));
    }

    [Fact]
    public void LevelLockedPack_BelowItsLevelCannotUnlock_AtItUnlocksAndStaysOpenAfterANewStart()
    {
        string dir = StartReturning(EGameType.Line, () => Player.level = 2);
        Tap("Button_play");
        CannotUnlock<LevelUnlockLevelPanel>("Normal_3", "button_level", "button_level_text", "Level 2/3");

        Player.level = 3;
        Restart(EGameType.Line, dir);
        Tap("Button_play");
        Assert.True(Locked("Normal_3"));
        Tap("Normal_3");
        var unlock = Game.Panel<LevelUnlockLevelPanel>();
        Assert.Equal("UNLOCK", TextOf(unlock, "button_level_text"));
        Tap("button_level");
        Assert.True(unlock.isClosed);
        Assert.False(Locked("Normal_3"));
        Assert.Equal(new[] { "new", "closed", "closed", "closed", "closed" }, Cells("Normal_3"));

        Restart(EGameType.Line, dir);
        Tap("Button_play");
        Assert.False(Locked("Normal_3"));
        Assert.True(Locked("Normal_4"));
        Tap("Button_back");
        Tap("Button_data");
        Assert.Equal(new[] { "Beginner", "Easy", "Medium" }, MedalRows().Select(r => r.Split(' ')[0]));
    }

    [Fact]
    public void CoinLockedPack_TooFewCoinsCannotBuy_CloseLeavesItLocked()
    {
        StartReturning(EGameType.Line, () => Player.coin = 299);
        Tap("Button_play");
        CannotUnlock<LevelUnlockCoinPanel>("Normal_4", "button_buy_level", "text_buy", "300");
        Assert.Equal(299, Player.coin);
    }

    // Levels 1 and 2 passed: they show open, 3 is NEW, the rest closed; a closed one does not start.
    [Fact]
    public void ExpandedPack_ShowsPassedNewAndClosedLevels_AClosedOneCannotBeEntered()
    {
        StartReturning(EGameType.Line, () =>
        {
            Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 2, 1, 30);
            Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 2, 2, 50);
        });
        Tap("Button_play");
        Tap("Normal_2");
        Assert.Equal(new[] { "open", "open", "new", "closed", "closed" }, Cells("Normal_2"));

        Pack("Normal_2").Find("Scroll_level/Content").GetChild(3).name = "closed_level";
        Tap("closed_level");
        Assert.True(Game.Panel<DifficultyPanel>().isOpened);
        Assert.Equal("main", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // Easy: best times 119 s and 120 s, shown as their average rounded up to whole seconds.
    [Theory]
    [InlineData(EGameType.Line, 5)]
    [InlineData(EGameType.Pipe, 50)]
    [InlineData(EGameType.Tangram, 100)]
    public void Medals_ShowPerOpenPackLevelsPassedAndAverageBestTime(EGameType type, int count)
    {
        StartReturning(type, () =>
        {
            Player.UpdateLevelInfo(type, EGameMode.Normal, 2, 1, 119);
            Player.UpdateLevelInfo(type, EGameMode.Normal, 2, 2, 120);
        });
        Tap("Button_data");
        Assert.Equal(new[] { "Beginner 0/" + count + " 00:00", "Easy 2/" + count + " 2:00" }, MedalRows());
        Assert.Equal(type == EGameType.Line, Node(Game.Panel<MedalPanel>(), "Parent_select_mode").gameObject.activeSelf);
    }

    static void UntilOpened(WPanel panel)
    {
        World.Until(() => panel.isOpened && Game.Panel<WOtherLoadingPanel>().isClosed);
        StandIn.Wait(2);
    }

    // From the pack screen: Beginner's NEW level (Line), won with hints (coins 25 each), the result played
    // out, NEXT, then back to the pack screen. Returns the hints taken.
    static int WinBeginnerByHints(int index)
    {
        var playing = Game.Panel<LineGamingPanel>();
        Tap("Normal_1");
        Tap("Image_widget");
        UntilOpened(playing);
        int hints = 0;
        for (; hints < 20 && Player.GetLevelInfo(EGameType.Line, EGameMode.Normal, 1, index) == null; hints++) Game.Tap("Button_prompt");
        var next = Node(playing, "Button_next").GetComponent<Button>();
        World.Until(() => next.isActiveAndEnabled && next.interactable);
        Tap("Button_next");
        UntilOpened(playing);
        Tap("Button_back");
        UntilOpened(Game.Panel<DifficultyPanel>());
        return hints;
    }

    // Pipe and Tangram wins on these screens: PipePlayTests and TangramPlayTests.
    [Fact]
    public void AWin_ShowsTheLevelPassedAndOpensTheNext_AndCountsInTheMedals()
    {
        StartReturning(EGameType.Line, () => { Player.coin = 400; Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 1, 1, 30); });
        Tap("Button_play");
        WinBeginnerByHints(2);
        Assert.Equal(new[] { "open", "open", "new", "closed", "closed" }, Cells("Normal_1"));

        Tap("Button_back");
        Tap("Button_data");
        Assert.Matches(@"^Beginner 2/5 0:\d\d$", MedalRows()[0]);
    }

    // One exp short of level 2: the win levels up and its award of 10 coins shows on home; home, the
    // player-level panel, the pack and the medal show the same after a new start.
    [Fact]
    public void LevelUp_GrantsItsAward_HomeShowsLevelExpAndCoins_AllKeptAcrossAStart()
    {
        string medal = null;
        string dir = StartReturning(EGameType.Line, () => { Player.coin = 400; PlayerPrefs.SetInt("exp", 39); Player.UpdateLevelInfo(EGameType.Line, EGameMode.Normal, 1, 1, 30); });
        Tap("Button_play");
        int coins = 400 - 25 * WinBeginnerByHints(2) + 10;
        Assert.Equal(2, Player.level);
        Assert.Equal(coins, Player.coin);
        Tap("Button_back");
        var home = Game.Panel<HomePanel>();
        foreach (var _ in new[] { 0, 1 })
        {
            Assert.Equal("2", TextOf(home, "Text_lv"));
            Assert.Equal(9f / 60, Node(home, "Slider_exp").GetComponent<Slider>().value, 3);
            Assert.Equal(coins.ToString(), TextOf(home, "Text_home_coin"));
            Tap("Text_lv");
            Assert.Equal("2", TextOf(Game.Panel<LevelPanel>(), "Text_level_info"));
            Tap("Button_ok");
            Tap("Button_play");
            Tap("Normal_1");
            Assert.Equal(new[] { "open", "open", "new", "closed", "closed" }, Cells("Normal_1"));
            Tap("Button_back");
            Tap("Button_data");
            Assert.Equal(medal ??= MedalRows()[0], MedalRows()[0]);
            Restart(EGameType.Line, dir);
            home = Game.Panel<HomePanel>();
        }
    }
}
