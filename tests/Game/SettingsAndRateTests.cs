/*
 * Drives the running game with taps on named buttons, then checks which panels are open, the audio
 * manager's volumes and play state, and the result of rating. Game, StandIn and World supply the
 * taps, the waits and the polling. The settings test uses one directory for two starts, which
 * shows that the volumes are saved.
 */
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsAndRateTests
{
    /// <summary>
    /// Evaluated on each use, so it always reads the manager of the current game start.
    /// </summary>
    static WAudioManager Audio => WEntry.instance.GetManager<WAudioManager>();

    // The language list, built with the panels at the start, marks the current language (English here).
    [Fact]
    public void Settings_SwitchesChangeAndKeepTheVolumes_BackReturnsHome_LanguageListMarksTheCurrent()
    {
        string dir = Game.Returning();
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        // The true argument includes inactive toggles, so the list is complete even when the
        // language panel is not showing.
        var languages = Game.Node(Game.Panel<LanguagePanel>(), "Content").GetComponentsInChildren<Toggle>(true);
        Assert.Equal(new[] { false, true }, languages.Select(t => t.isOn));
        Game.Tap("Button_setting");
        Assert.True(Game.Panel<SettingPanel>().isOpened);
        Assert.False(Game.Panel<HomePanel>().isOpened);

        // One tap on each Toggle_right drops that volume to 0.
        Game.Tap("Button_sound/Toggle_right");
        Game.Tap("Button_music/Toggle_right");
        Assert.Equal(0f, Audio.effect_volume);
        Assert.Equal(0f, Audio.music_volume);
        Game.Tap("Button_back");
        World.Until(() => Game.Panel<HomePanel>().isOpened && Game.Panel<SettingPanel>().isClosed);

        // This start uses the same directory, so it reads the saved volumes. Both stay 0 until the
        // sound switch is tapped again, and that tap restores only the effect volume, to 1.
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1);
        Assert.Equal(0f, Audio.effect_volume);
        Assert.Equal(0f, Audio.music_volume);
        Game.Tap("Button_setting");
        Game.Tap("Button_sound/Toggle_right");
        Assert.Equal(1f, Audio.effect_volume);
        Assert.Equal(0f, Audio.music_volume);
    }

    [Fact]
    public void Audio_ExceptTheWheelSound_PauseResumeAndStopTheMusic()
    {
        Game.Start(EGameType.Line, Game.Returning());
        World.Until(() => Game.Playing("main_music"));
        Audio.Play(10021);
        World.Until(() => Game.Playing("wheel_spin"));

        // The wheel sound is the exception. Pausing id 10021 silences main_music while wheel_spin
        // keeps playing, and Stop does the same.
        Audio.Pause(10021, true);
        Assert.False(Game.Playing("main_music"));
        Assert.True(Game.Playing("wheel_spin"));
        Audio.Resume(10021, true);
        Assert.True(Game.Playing("main_music"));
        Audio.Stop(10021, true);
        Assert.False(Game.Playing("main_music"));
        Assert.True(Game.Playing("wheel_spin"));
    }

    [Fact]
    public void Rate_AStarOpensThanks_OnlyFourOrFiveOpenTheStore()
    {
        Game.Start(EGameType.Line, Game.Returning());
        StandIn.Wait(1);
        // Two rounds through the same panels. Star_btn_2 must leave lastOpenedURL null and
        // Star_btn_3 must set the store address. Closing the thanks panel returns home each time.
        foreach (int star in new[] { 2, 3 })
        {
            Game.Tap("Button_rate");
            Assert.True(Game.Panel<RatePanel>().isOpened);
            Game.Tap("Star_btn_" + star);
            World.Until(() => Game.Panel<RateThanksPanel>().isOpened && Game.Panel<RatePanel>().isClosed);
            Assert.Equal(star == 3 ? "https://store.example/fenvanix/" : null, StandIn.lastOpenedURL);
            Game.Tap("Button_ok");
            World.Until(() => Game.Panel<RateThanksPanel>().isClosed);
            Assert.True(Game.Panel<HomePanel>().isOpened);
        }
        // Either rating marks the player as rated.
        Assert.True(Singleton<PlayerInfoData>.Instance.HasRated);
    }
}
