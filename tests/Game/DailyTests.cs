/*
 * Tests the daily wheel and the daily challenge. Each test starts the game in a prepared
 * persistent folder and reads PlayerInfoData and panel nodes. A later Start with the same folder
 * acts as a relaunch of that player. Queue reads what the challenge panel lists and Listed builds
 * what it should list from ChallengeLevelInfo, so the two compare directly. Win plays a level by
 * drawing its stored solution.
 */
using System;
using System.Linq;
using FenvaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class DailyTests
{
    static PlayerInfoData Player => Singleton<PlayerInfoData>.Instance;

    static T Sheet<T>() where T : class => WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<T>(string.Empty);
    /// <summary>
    /// Uses activeInHierarchy, so a node under an inactive parent counts as hidden.
    /// </summary>
    static bool Shown(string node) => Node(Game.Panel<HomePanel>(), node).gameObject.activeInHierarchy;

    [Fact]
    public void Wheel_SpinAddsAPrize_NextSpinTomorrowWithCountdown_CloseHides_SameDayStartShowsNone()
    {
        string dir = Game.Returning();
        // Set to today, so the wheel is due at this start.
        Player.NextEnableSpinTime = DateTime.Today;
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(0.2f);
        var home = Game.Panel<HomePanel>();
        Assert.True(Shown("dial_parent"));

        Game.Tap("button_spin");
        StandIn.Wait(6);
        int prize = int.Parse(TextOf(home, "text_bonous"));
        // The sector angles for each prize; the dial must stop on one of them.
        var angles = new System.Collections.Generic.Dictionary<int, int[]> { { 5, new[] { 0, 180 } }, { 10, new[] { 45, 225 } }, { 20, new[] { 90, 270 } }, { 30, new[] { 135 } }, { 50, new[] { 315 } } };
        // Rounding before % 360 maps a stop near 359.6 to 360 and then to 0, which is a 5-coin
        // sector.
        Assert.Contains((int)Math.Round(Node(home, "dial").localEulerAngles.z) % 360, angles[prize]);
        // The 50 is the returning player's coins before the spin.
        Assert.Equal(50 + prize, Player.coin);
        Assert.Equal(DateTime.Today.AddDays(1), Player.NextEnableSpinTime);
        Assert.False(Shown("button_spin"));
        Assert.False(Node(home, "button_ad_spin").GetComponent<Button>().interactable);
        // Countdown text such as "NEXT SPIN 23:59": any number of hours, then two-digit minutes.
        Assert.Matches(@"^NEXT SPIN \d+:\d\d$", TextOf(home, "button_ad_spin_text"));

        StandIn.Wait(2);
        Game.Tap("button_close");
        Assert.False(Shown("dial_parent"));

        Game.Start(EGameType.Line, dir);
        StandIn.Wait(0.2f);
        Assert.False(Shown("dial_parent"));
    }

    [Fact]
    public void Wheel_IsDueAfterAMissedDay_NotOnFirstPlay()
    {
        string dir = Game.Returning();
        Player.NextEnableSpinTime = DateTime.Today.AddDays(-3);
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(0.2f);
        Assert.True(Shown("dial_parent"));

        // No folder means a fresh world with a first-time player, who gets no wheel.
        Game.Start(EGameType.Line);
        StandIn.Wait(0.2f);
        Assert.False(Shown("dial_parent"));
    }

    static bool Shakes(Transform button)
    {
        // The first check comes before any frame and each later one follows a Frame call, so at
        // most 180 frames pass. It returns true at the first nonzero z angle.
        for (int i = 0; i < 180; i++, StandIn.Frame())
            if (button.localEulerAngles.z != 0) return true;
        return false;
    }

    // A returning player with the challenge unlocked (or the one kept in dir), at home after its opening animation.
    static string Home(string dir = null)
    {
        if (dir == null) { dir = Game.Returning(); Player.EnableShowDailyChallenge = true; }
        Game.Start(EGameType.Line, dir);
        StandIn.Wait(1.5f);
        return dir;
    }

    /// <summary>
    /// Child 0 is skipped. Every other row reads "index sprite", plus "+" when its complete mark is
    /// active, as in "2 line_hex+".
    /// </summary>
    static string[] Queue(DailyChallengePanel panel) => Enumerable.Range(1, Node(panel, "Level_parent").childCount - 1)
        .Select(i => Node(panel, "Level_parent").GetChild(i))
        .Select(t => t.Find("Text_index").GetComponent<Text>().text + " " + t.Find("Image_icon").GetComponent<Image>().sprite.name + (t.Find("complete").gameObject.activeSelf ? "+" : "")).ToArray();

    // What the panel should list for the saved queue ("type_mode_key&..."), the first done ones marked.
    static string[] Listed(int done) => Player.ChallengeLevelInfo.Split('&')
        .Select((c, i) => (i + 1) + (c.Split('_')[1] == "1" ? " line_normal" : " line_hex") + (i < done ? "+" : "")).ToArray();

    [Fact]
    public void Daily_LockedUntilEnabled_PanelShowsTodaysQueueAndBonus_KeptAcrossAStart_NewDayBringsAFreshOne()
    {
        Game.Start(EGameType.Line, Game.Returning());
        // A returning player without EnableShowDailyChallenge sees no daily button.
        Assert.False(Shown("Button_daily"));

        string dir = Home();
        Assert.True(Shakes(Node(Game.Panel<HomePanel>(), "Button_daily")));
        Game.Tap("Button_daily");
        var panel = Game.Panel<DailyChallengePanel>();
        Assert.True(panel.isOpened);
        // The row key is 1000 plus DayOfWeek, from Sunday 0 to Saturday 6, so a Saturday reads row
        // 1006.
        var today = Sheet<Daily_challengeSheetData>().key2RowDataDict[1000 + (int)DateTime.Now.DayOfWeek];
        var packs = Sheet<Line_big_levelSheetData>().key2RowDataDict;
        // Pools whose first value is -1 are skipped. The second value keys a pack, whose mode and
        // index must match each queued level's mode and difficulty, in order.
        var packsOfTheDay = new[] { today.level_pool_1, today.level_pool_2, today.level_pool_3, today.level_pool_4, today.level_pool_5 }
            .Where(pool => pool[0] != -1).Select(pool => packs[pool[1]].mode + "_" + packs[pool[1]].index);
        string queue = Player.ChallengeLevelInfo;
        Assert.Equal(packsOfTheDay, queue.Split('&').Select(c => c.Split('_')).Select(c => c[1] + "_" + (c[1] == "1"
            ? Sheet<Line_levelSheetData>().key2RowDataDict[int.Parse(c[2])].difficulty : Sheet<Line_level_hexesSheetData>().key2RowDataDict[int.Parse(c[2])].difficulty)));
        // Listed turns "0_1_1001&0_2_5" with done 1 into "1 line_normal+" and "2 line_hex": mode
        // "1" is normal and any other mode is hex.
        Assert.Equal(Listed(0), Queue(panel));
        Assert.Equal("+" + today.bonousCoin, Node(panel, "Text_bonous").GetComponent<Text>().text);

        Game.Tap("Button_back");
        Assert.True(Game.Panel<HomePanel>().isOpened);

        // With one level counted as done, a relaunch in the same folder keeps the queue and marks
        // its first row.
        Player.CurComChallengeNum = 1;
        Home(dir);
        Game.Tap("Button_daily");
        Assert.Equal(queue, Player.ChallengeLevelInfo);
        Assert.Equal(Listed(1), Queue(Game.Panel<DailyChallengePanel>()));

        // The refresh is due today and the queue is a stale single entry. Opening the panel
        // rebuilds the queue to today's pool count, resets progress and moves the refresh to
        // tomorrow.
        Player.HasEnterChallengeToday = true;
        Player.NextDailyChallengeRefreshTime = DateTime.Today;
        Player.ChallengeLevelInfo = "0_1_1001";
        Home(dir);
        Assert.True(Shakes(Node(Game.Panel<HomePanel>(), "Button_daily")));
        Game.Tap("Button_daily");
        Assert.Equal(packsOfTheDay.Count(), Player.ChallengeLevelInfo.Split('&').Length);
        Assert.Equal(0, Player.CurComChallengeNum);
        Assert.Equal(DateTime.Today.AddDays(1), Player.NextDailyChallengeRefreshTime);
    }

    static LineGamingScene Scene => WEntry.instance.GetLogic<LineGamingScene>();

    // Frames until the level's board is built.
    static void InLevel()
    {
        World.Until(() => Scene.currentLevelRowData != null && Game.Panel<LineGamingPanel>().isOpened);
        StandIn.Wait(1.5f);
    }

    // Draws each line of the level's solution with the finger, then frames until NEXT can be tapped.
    static void Win()
    {
        InLevel();
        DrawSolution();
        WaitForResult();
    }

    [Fact]
    public void Daily_PlayStartsTheHead_NextPlaysTheNext_CompleteReturnsToThePanelWhichGrantsTheBonusOnce()
    {
        Home();
        Player.HasRated = true; // else the rate board covers NEXT after a fifth win, as on a Saturday
        Game.Tap("Button_daily");
        var queue = Player.ChallengeLevelInfo.Split('&');
        // The bonus is read before play, so the payout is compared with the value shown at the
        // start.
        int coins = 0, bonus = Player.DailyChallengeBonous;
        Game.Tap("Button_play");
        for (int i = 0; i < queue.Length; i++)
        {
            Win();
            // Queue entries are type_mode_key; the level played must match the i-th entry in both
            // mode and key.
            var (mode, key) = (queue[i].Split('_')[1], int.Parse(queue[i].Split('_')[2]));
            Assert.Equal(key, Scene.currentLevelRowData.key);
            Assert.Equal(mode, ((int)MyDefine.CurGameMode).ToString());
            Assert.Equal(i + 1, Player.CurComChallengeNum);
            Assert.Equal(i + 1 < queue.Length ? "NEXT" : "COMPLETE", Node(Game.Panel<LineGamingPanel>(), "Button_next_text").GetComponent<Text>().text, ignoreCase: true);
            // Coins are read before each NEXT tap, so after the last tap the only addition
            // expected is the bonus.
            coins = Player.coin;
            Game.Tap("Button_next");
        }
        World.Until(() => Game.Panel<DailyChallengePanel>().isOpened);
        Assert.Equal(Listed(queue.Length), Queue(Game.Panel<DailyChallengePanel>()));
        Assert.Equal(coins + bonus, Player.coin);

        Game.Tap("Button_back");
        // A finished challenge no longer shakes its button, and reopening the panel pays nothing
        // more.
        Assert.False(Shakes(Node(Game.Panel<HomePanel>(), "Button_daily")));
        Game.Tap("Button_daily");
        Assert.Equal(coins + bonus, Player.coin);
        Assert.False(Node(Game.Panel<DailyChallengePanel>(), "Button_play").GetComponent<Button>().interactable);
    }

    [Fact]
    public void BackFromAChallengeLevel_ReturnsToThePanel_APackLevelAfterIsNoChallenge()
    {
        Home();
        Game.Tap("Button_daily");
        Game.Tap("Button_play");
        InLevel();
        Game.Tap("Button_back");
        World.Until(() => Game.Panel<DailyChallengePanel>().isOpened);
        // Leaving in the middle of a level marks nothing as done.
        Assert.Equal(Listed(0), Queue(Game.Panel<DailyChallengePanel>()));

        // Goes home, then to the pack screen, then to the first normal pack, with time for each
        // animation.
        TapAndWait("Button_back");
        TapAndWait("Button_play");
        TapAndWait("Normal_1");
        Game.Tap("Text_lable_open");
        Win();
        // A pack level played afterwards does not count toward the challenge.
        Assert.Equal(0, Player.CurComChallengeNum);
    }
}
