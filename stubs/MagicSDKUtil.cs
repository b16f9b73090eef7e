// Stand-in for the maker's SDK helper (MagicSDKUtil), not the real thing: no ad network, store or analytics is
// reached. Ads and events are logged, online parameters are empty, the rating board is offered from the play count
// alone, there is no cross-promotion icon; store, mail and page links go to Application.OpenURL.
using System.Text.RegularExpressions;
using UnityEngine;

public static class MagicSDKUtil
{
    private const string AppStoreURL = "https://store.example/fenvanix/";
    private const string MailURL = "mailto:support@fenvanix.example";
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
        return string.Empty;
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
        return false;
    }

    public static int GetInfo2HomeIcon()
    {
        return 0;
    }

    public static int GetInfo2OverIcon()
    {
        return 0;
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
