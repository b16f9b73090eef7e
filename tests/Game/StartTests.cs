/*
 * Starts each game flavour from a fresh directory and checks the level, coins and logo that its
 * home panel shows. It then checks that a start reusing a directory skips resource caching. A
 * second test checks that Play, tapped right after leaving Settings, reaches the packs.
 */
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class StartTests
{
    [Fact]
    public void Start_EachFlavour_ShowsHomeWithLevelCoinsLogoAndMusic_ASecondStartUsesTheCache()
    {
        string dir = null;
        foreach (var (type, logo) in new[] { (EGameType.Line, "lines_logo"), (EGameType.Pipe, "pipes_logo"), (EGameType.Tangram, "tangram_logo") })
        {
            // World.Reset gives a fresh directory on each loop, so each start must log the cache
            // message. dir keeps the last directory for the reuse check at the end.
            dir = World.Reset();
            Assert.Contains("需要缓存资源", World.Log(() => Game.Start(type, dir)));
            World.Until(() => Game.Panel<WFirstLoadingPanel>().isClosed && Playing("main_music"));

            var home = Game.Panel<HomePanel>();
            Assert.Equal("1", Node<Text>(home, "Text_lv").text);
            Assert.Equal("50", Node<Text>(home, "Text_home_coin").text);
            Assert.Equal(logo, Node<Image>(home, "Image_game_name").sprite.name);
        }

        Assert.DoesNotContain("需要缓存资源", World.Log(() => Game.Start(EGameType.Tangram, dir)));
    }

    // A new player back from Settings taps Play while the home buttons pop in again: a button scaled to zero takes no tap.
    [Fact]
    public void Home_PlayTappedSoonAfterSettings_OpensThePacksNotSettings()
    {
        Game.Start(EGameType.Pipe);
        StandIn.Wait(1);
        TapAndWait("Button_setting");
        // Back is tapped without waiting, so Play arrives while the home buttons are still
        // animating.
        Tap("Button_back");
        TapAndWait("Button_play");
        Assert.True(Game.Panel<DifficultyPanel>().isOpened);
        Assert.False(Game.Panel<SettingPanel>().isOpened);
    }
}
