/*
 * Checks the SDK wrappers in a run off Android. The generic MagicSdk reports no video and its
 * calls have no effect. MagicAndroidSDK routes comma-separated Java messages to callbacks set
 * through its setters and static fields. Each test resets the world to a new temporary directory.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MagicSdkTests
{
    [Fact]
    public void OffAndroidTheSdkHasNoVideoAndItsCallsDoNothing()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        var sdk = MagicSingleton<MagicSdk>.Instance;

        // The singleton returns one instance and puts it on a GameObject named after the class.
        Assert.Same(sdk, MagicSingleton<MagicSdk>.Instance);
        Assert.Equal("MagicSdk", sdk.gameObject.name);
        Assert.False(sdk.HasVideo());
        sdk.ShowVideo();
        sdk.HideBanner();
        sdk.onEvent("use_hint", "1_1");
        sdk.Exit();
        Assert.True(sdk.GetCheckCtrl());
        Assert.Equal("", sdk.GetOnlineParam("key"));
    }

    [Fact]
    public void JavaMessagesReachTheRegisteredCallbacks()
    {
        StandIn.Reset(Directory.CreateTempSubdirectory().FullName);
        var sdk = MagicSingleton<MagicAndroidSDK>.Instance;
        int rewarded = 0, videoClosed = 0, interstitialClosed = 0, rewardCount = 0;
        string clicked = null, rewardName = null;
        sdk.SetVideoCallBack(() => rewarded++, () => videoClosed++);
        sdk.SetIntertialADClosedCallback(() => interstitialClosed++);
        MagicAndroidSDK.OnClickVideoADCallBack = (type, message) => clicked = type + "/" + message;
        MagicAndroidSDK.OnGetTaskRewardsCallBack = (name, count) => { rewardName = name; rewardCount = count; };

        // Each message carries the ad type and the event in its second and third fields. Two video
        // close messages arrive, yet the rewarded and closed callbacks each run only once.
        sdk.GetSDKMessage("0,video,onAdClosed,main");
        sdk.GetSDKMessage("0,video,onRewarded,main");
        sdk.GetSDKMessage("0,video,onAdClosed,main");
        sdk.GetSDKMessage("0,interstitial,onAdClosed,main");
        sdk.GetSDKMessage("0,video,onAdClicked,main");
        // UnitySendMessage reaches methods by name, private ones too.
        typeof(MagicAndroidSDK).GetMethod("GetTaskRewardsCallBack", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sdk, new object[] { "coin,25" });
        sdk.GetExitListenerCallBack("onExit");

        Assert.Equal(1, rewarded);
        Assert.Equal(1, videoClosed);
        Assert.Equal(1, interstitialClosed);
        Assert.Equal("video/onAdClicked", clicked);
        Assert.Equal("coin", rewardName);
        Assert.Equal(25, rewardCount);
        // Static callbacks outlive the test, so they are cleared for later tests.
        MagicAndroidSDK.OnClickVideoADCallBack = null;
        MagicAndroidSDK.OnGetTaskRewardsCallBack = null;
    }
}
