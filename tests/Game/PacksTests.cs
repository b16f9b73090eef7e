using System;
using System.Collections.Generic;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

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

    static Transform Node(WPanel panel, string path) => panel.panelHierarchy.FindNode(path);
    static string TextOf(WPanel panel, string path) => Node(panel, path).GetComponent<Text>().text;
    static Transform Pack(string name) => Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content/" + name);
    static bool Locked(string pack) => Pack(pack).Find("Image_lock").gameObject.activeSelf;

    // Each level cell of an expanded pack: its number, then "new", "open" or "closed".
    static List<string> Cells(string pack) => Pack(pack).Find("Scroll_level/Content").Cast<Transform>().Select(c =>
        c.Find("Image_widget").gameObject.activeSelf ? "new" : c.Find("Text_lable_open").gameObject.activeSelf ? "open" : "closed").ToList();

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
    [InlineData(EGameType.Line)]
    [InlineData(EGameType.Pipe)]
    [InlineData(EGameType.Tangram)]
    public void Medals_ShowPerOpenPackLevelsPassedAndAverageBestTime(EGameType type)
    {
        StartReturning(type, () =>
        {
            Player.UpdateLevelInfo(type, EGameMode.Normal, 2, 1, 119);
            Player.UpdateLevelInfo(type, EGameMode.Normal, 2, 2, 120);
        });
        Tap("Button_data");
        Assert.Equal(new[] { "Beginner 0/5 00:00", "Easy 2/5 2:00" }, MedalRows());
        Assert.Equal(type == EGameType.Line, Node(Game.Panel<MedalPanel>(), "Parent_select_mode").gameObject.activeSelf);
    }
}
