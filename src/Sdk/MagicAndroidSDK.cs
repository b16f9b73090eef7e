/*
 * Bridges the Android ad SDK into Unity. ExitListener is a Java proxy whose onExit calls
 * MagicSdk's Exit. MagicAndroidSDK is a persistent singleton that stores the callbacks game code
 * registers and hands incoming comma-separated messages to them. Game code must call
 * SetVideoCallBack or SetIntertialADClosedCallback before an ad event arrives, because
 * GetSDKMessage only invokes what is stored at that moment. Click and task-reward events go to
 * static Action fields rather than to the per-ad dictionaries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExitListener : AndroidJavaProxy {

        /// <summary>
        /// The string passed to base names the Java interface this proxy implements, so it must
        /// match that interface's full name exactly.
        /// </summary>
        public ExitListener () : base("com.magic.lib.ExitListener") {

        }

        //退出监听
        public void onExit () {
            MagicSingleton<MagicSdk>.Instance.Exit();
        }
        //取消退出回调
        public void onNo () {
            Debug.Log("ExitListener no");
        }

    }
public class MagicAndroidSDK : MagicSingleton<MagicAndroidSDK>
{
    #region 事件回调
    /// <summary> 任务奖励 </summary>
    public static Action<string, int> OnGetTaskRewardsCallBack;
    public static Action<string, string> OnClickInterstitialADCallBack;
    public static Action<string, string> OnClickVideoADCallBack;
    /// <summary> 回调Key </summary>
    Dictionary<string, Action> _dict2VideoCallBack = new Dictionary<string, Action>();
    /// <summary>
    /// 插屏回调Key
    /// </summary>
    Dictionary<string, Action> _dict2IsAdCallBack = new Dictionary<string, Action>();
    #endregion
    #region 内部方法
    // Start is called before the first frame update
    void Start()
    {
        // Keeps this object and its registered callback dictionaries alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }
    public void SetVideoCallBack(Action rewardedAction, Action closedAciton)
    {
        // Each call replaces the stored delegate, because the else branch clears it before adding.
        // Only the latest rewardedAction remains, and passing null leaves the entry null so
        // dispatch skips it.
        if (!_dict2VideoCallBack.ContainsKey("onRewarded")) {
            _dict2VideoCallBack.Add("onRewarded", null);
            _dict2VideoCallBack["onRewarded"] += rewardedAction;
        } else {
            _dict2VideoCallBack["onRewarded"] = null;
            _dict2VideoCallBack["onRewarded"] += rewardedAction;
        }
        if (!_dict2VideoCallBack.ContainsKey("onAdClosed")) {
            _dict2VideoCallBack.Add("onAdClosed", null);
            _dict2VideoCallBack["onAdClosed"] += closedAciton;
        } else {
            _dict2VideoCallBack["onAdClosed"] = null;
            _dict2VideoCallBack["onAdClosed"] += closedAciton;
        }
    }
    //老版本 set callback
    public void SetIntertialADClosedCallback(System.Action action)
    {
        var key = "onAdClosed";
        if (!_dict2IsAdCallBack.ContainsKey(key)) {
            _dict2IsAdCallBack.Add(key, null);
            _dict2IsAdCallBack[key] += action;
        } else {
            _dict2IsAdCallBack[key] = null;
            _dict2IsAdCallBack[key] += action;
        }
    }
    /// <summary>
    /// 广告回调
    /// </summary>
    public void GetSDKMessage(string str)
    {

        // The expected form is error_code,adType,messageType,ads_id. For example,
        // "0,video,onRewarded,x" gives adType video and messageType onRewarded. A message with
        // fewer than four parts throws IndexOutOfRangeException.
        string[] strs  = str.Split(',');
        string error_code = strs[0];
        string adType = strs[1];
        string messageType = strs[2];
        string ads_id = strs[3];
        
        switch (adType)
        {
            case MagicConst.TYPE_INTERSTITIAL:
                if (messageType == MagicConst.MT_onAdClosed) {
                    if (_dict2IsAdCallBack.ContainsKey(messageType) && _dict2IsAdCallBack[messageType] != null) {
                        _dict2IsAdCallBack[messageType]();
                    }
                } else if (messageType == MagicConst.MT_onAdClicked) {
                    if (OnClickInterstitialADCallBack != null) {
                        OnClickInterstitialADCallBack(adType , messageType);
                    }
                }
                break;

            case MagicConst.TYPE_VIDEO:
                if (messageType == MagicConst.MT_onRewarded) {
                    if (_dict2VideoCallBack.ContainsKey(messageType) && _dict2VideoCallBack[messageType] != null) {
                        _dict2VideoCallBack[messageType]();
                        // Clearing the close callback after a reward means a later onAdClosed does
                        // nothing. The close handler therefore runs only when the video ends
                        // without a reward.
                        _dict2VideoCallBack["onAdClosed"] = null;

                        Debug.Log("广告视频回调，成功获取奖励");
                    }
                } else if (messageType == MagicConst.MT_onAdClosed) {
                    if (_dict2VideoCallBack.ContainsKey(messageType) && _dict2VideoCallBack[messageType] != null) {
                        _dict2VideoCallBack[messageType]();
                        Debug.Log("广告视频回调，中途关闭视频");
                    }

                } else if (messageType == MagicConst.MT_onAdClicked) {
                    if (OnClickVideoADCallBack != null) {
                        OnClickVideoADCallBack(adType,messageType);
                    }
                }
                break;
        }
        // Only the first three fields are logged, and this runs for every message, including
        // unmatched ad types.
        Debug.Log("广告回调" + strs[0] + "," + strs[1] + "," + strs[2]);
    }

    //退出的回调
    public void GetExitListenerCallBack(string str) {
        if (str == "onExit") {
            MagicSingleton<MagicSdk>.Instance.Exit();
        }
        Debug.Log("退出回调 ： " + str);
    }
    //欧盟监听状态回调
    public void GetGDRPListenerCallBack(string str)
    {
        Debug.Log("欧盟监听回调 ： " + str);
    }

    //接受SDK事件推送消息及回调
    private void GetTaskRewardsCallBack(string str)
    {
        //是否获取了奖励并发放   
        if (!string.IsNullOrEmpty(str))
        {
            //回调格式：任务奖励Name,任务奖励奖量
            string[] strs = str.Split(',');
            // Anything other than exactly name,count is ignored. For example, "coin,50" passes 50
            // to OnGetTaskRewardsCallBack, while a non-numeric count makes Convert.ToInt32 throw
            // FormatException.
            if (strs.Length == 2) {
                Debug.Log("Reward Name = " + strs[0]);
                Debug.Log("Reward Count = " + strs[1]);
                int count = Convert.ToInt32(strs[1]);
                if (OnGetTaskRewardsCallBack != null) {
                    OnGetTaskRewardsCallBack(strs[0],count);
                }
            }
            
        }
    }
    #endregion
}
