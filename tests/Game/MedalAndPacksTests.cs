using System;
using System.Collections.Generic;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class MedalAndPacksTests
{
    // A returning Line player (prefs set before the start reads them), once the home buttons have popped in.
    static void StartReturning(Action prefs = null)
    {
        string dir = Game.Returning();
        prefs?.Invoke();
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
    }

    // A tap, then time for the screens it opens to slide in (rows, popups and the home buttons are animated).
    static void Tap(string node)
    {
        Game.Tap(node);
        StandIn.Wait(1);
    }


    // "title rate" of each medal row shown
    static List<string> MedalRows()
    {
        var rows = new List<string>();
        foreach (Transform row in Node(Game.Panel<MedalPanel>(), "Scroll View/Viewport/Content"))
            if (row.gameObject.activeSelf)
                rows.Add(row.Find("Text_level").GetComponent<Text>().text + " " + row.Find("Image_level_bg/Text_level_rate").GetComponent<Text>().text);
        return rows;
    }

    [Fact]
    public void Data_OpensMedalsForOpenPacks_BackReturnsHome()
    {
        StartReturning();
        Tap("Button_data");
        Assert.True(Game.Panel<MedalPanel>().isOpened);
        Assert.Equal(new[] { "Beginner 0/5", "Easy 0/5" }, MedalRows());

        Tap("Button_back");
        Assert.True(Game.Panel<MedalPanel>().isClosed);
        Assert.True(Game.Panel<HomePanel>().isOpened);
    }

    [Fact]
    public void Play_OpensThePackScreen_BackReturnsHome()
    {
        StartReturning();
        Tap("Button_play");
        var packs = Game.Panel<DifficultyPanel>();
        Assert.True(packs.isOpened);
        var content = Node(packs, "scroll_view_normal/Viewport/Content");
        Assert.Equal(6, content.childCount);
        Assert.Equal("Beginner", content.Find("Normal_1/Text_diff_title").GetComponent<Text>().text);
        Assert.False(content.Find("Normal_2/Image_lock").gameObject.activeSelf);
        Assert.True(content.Find("Normal_3/Image_lock").gameObject.activeSelf);

        Tap("Button_back");
        Assert.True(packs.isClosed);
        Assert.True(Game.Panel<HomePanel>().isOpened);
    }

    // Packs with an unlock condition open through the unlock_<mode>_<index> key, which the unlock
    // panels write and both the pack rows and the medal screen read.
    [Fact]
    public void LockedPacks_OpenByTheirUnlockKey_BuyingOneShowsItsLevelsAndMedal()
    {
        StartReturning(() =>
        {
            PlayerPrefs.SetInt("unlock_1_3", 1);
            Singleton<PlayerInfoData>.Instance.coin = 300;
        });
        Tap("Button_play");
        var content = Node(Game.Panel<DifficultyPanel>(), "scroll_view_normal/Viewport/Content");
        Assert.False(content.Find("Normal_3/Image_lock").gameObject.activeSelf);

        Tap("Normal_4");
        var unlock = Game.Panel<LevelUnlockCoinPanel>();
        Assert.True(unlock.isOpened);
        Assert.Equal("300", Node(unlock, "text_buy").GetComponent<Text>().text);
        Tap("button_buy_level");
        Assert.True(unlock.isClosed);
        Assert.Equal(0, Singleton<PlayerInfoData>.Instance.coin);
        Assert.Equal(1, PlayerPrefs.GetInt("unlock_1_4"));
        Assert.False(content.Find("Normal_4/Image_lock").gameObject.activeSelf);
        Assert.Equal(5, content.Find("Normal_4/Scroll_level/Content").childCount);
        Tap("Text_lable_open");
        World.Until(() => WEntry.instance.GetLogic<LineGamingScene>().currentLevelRowData != null && Game.Panel<LineGamingPanel>().isOpened);
        StandIn.Wait(1);
        Assert.Equal("0", Node(Game.Panel<LineGamingPanel>(), "Text_coin").GetComponent<Text>().text);
        Tap("Button_back");
        World.Until(() => Game.Panel<DifficultyPanel>().isOpened);

        Tap("Button_back");
        Assert.Equal("0", Node(Game.Panel<HomePanel>(), "Text_home_coin").GetComponent<Text>().text);
        Tap("Button_data");
        Assert.Equal(new[] { "Beginner 0/5", "Easy 0/5", "Medium 0/5", "Hard 0/5" }, MedalRows());
    }
}
