// Stand-in for the maker's SDK helper (MagicSDKUtil), not the real thing: no ad network, store or analytics is
// reached. Ads and events are logged, the rating board is offered from the play count alone; store, mail and page
// links go to Application.OpenURL. The cross-promotion icon answers from the settings below: offered until the player
// taps it, at most GuideIconMaxShows times, in style GuideIconHomeStyle on home and GuideIconOverStyle on the result
// view; the only online parameter is in_game_url, holding the two links the icon opens.
using System.Text.RegularExpressions;
using UnityEngine;

public static class MagicSDKUtil
{
    private const string AppStoreURL = "https://store.example/fenvanix/";
    private const string MailURL = "mailto:support@fenvanix.example";
    private const int GuideIconMaxShows = 3, GuideIconHomeStyle = 3, GuideIconOverStyle = 4;
    private const string InGameURL = "{\"guide_icon_url_home\":\"https://games.example/home/\",\"guide_icon_url_result\":\"https://games.example/result/\"}";
    // A player who has not rated is offered the rating board every this many won levels.
    private const int RateBoardEveryWins = 3;

    public static void ShowBannerAD(int playTimeTrack, bool hasRated, int type = 0)
    {
        Debug.Log("MagicSDKUtil: banner ad " + playTimeTrack + " " + hasRated + " " + type);
    }

    public static void ShowInterstialAD(int playTimeTrack, bool hasRated, int type = 0)
    {
        Debug.Log("MagicSDKUtil: interstitial ad " + playTimeTrack + " " + hasRated + " " + type);
    }

    public static bool ShowRateBoard(int playTimeTrack, bool hasRated, out bool canShowSpecialRating)
    {
        canShowSpecialRating = playTimeTrack / RateBoardEveryWins % 2 == 1;
        return !hasRated && playTimeTrack > 0 && playTimeTrack % RateBoardEveryWins == 0;
    }

    public static void MagicOnEvent(string eventName)
    {
        Debug.Log("MagicSDKUtil: event " + eventName);
    }

    public static string MagicGetOnlineParam(string key)
    {
        return key == "in_game_url" ? InGameURL : string.Empty;
    }

    public static string ParseUMengOnlineConfig(string config, string key)
    {
        Match match = Regex.Match(config, "\"" + Regex.Escape(key) + "\"\\s*:\\s*\"([^\"]*)\"");
        return match.Success ? match.Groups[1].Value : string.Empty;
    }

    public static bool CheckIconVersionUpdate(string savedIconVersion)
    {
        return false;
    }

    public static bool CheckOpenGuideIcon(int showCount, int clickCount)
    {
        return clickCount == 0 && showCount < GuideIconMaxShows;
    }

    public static int GetInfo2HomeIcon()
    {
        return GuideIconHomeStyle;
    }

    public static int GetInfo2OverIcon()
    {
        return GuideIconOverStyle;
    }

    public static void OpenAppStoreURL()
    {
        Application.OpenURL(AppStoreURL);
    }

    public static void SendEmailToUS()
    {
        Application.OpenURL(MailURL);
    }

    public static void OpenFaceboolURL(string url)
    {
        Application.OpenURL(url);
    }
}
