/*
 * Bridges Unity to Android Java classes through JNI so that the game can show ads, query ad and
 * offer state, send analytics and attribution events, open a link through a helper class and show
 * toasts. Awake resolves the current activity, its application context and several static Java
 * classes, but only when running on Android. Off Android these stay null, so public methods do
 * nothing or return a default. Methods that touch the UI schedule a parameterless private callback
 * with runOnUiThread, while query and event methods call Java synchronously on the calling thread.
 * ShowNative and ShowAndroidToast keep their input in fields, since AndroidJavaRunnable cannot
 * take arguments.
 */
using UnityEngine;

public class MagicSdk : MagicSingleton<MagicSdk>
{
    /// <summary>
    /// Current Unity activity. Most public methods check it first, so a null here makes them
    /// no-ops.
    /// </summary>
    private AndroidJavaObject activity;

    /// <summary>
    /// Static Java class behind SafeCall and SafeCall&lt;T&gt;; stays null off Android.
    /// </summary>
    private AndroidJavaClass sdkClass;

    private AndroidJavaClass umengClass;
    private AndroidJavaClass umengEventClass;

    private AndroidJavaClass adjustClass;
    private AndroidJavaClass facebookLikeClass;
    /// <summary>
    /// Arguments staged by ShowNative and read later by _ShowNative on the UI thread. A second
    /// ShowNative call before the first callback runs replaces them, and both callbacks then use
    /// the newer values.
    /// </summary>
    private int _nativeWidth;
    private int _nativeHeight;
    private int _nativeX;
    private int _nativeY;
    private string _nativePage;
    /// <summary>
    /// Last toast text chosen by ShowAndroidToast; the scheduled lambda reads a local copy, not
    /// this field.
    /// </summary>
    private string _toastData;
    /// <summary>
    /// Application context used as the makeText context for toasts.
    /// </summary>
    private AndroidJavaObject _context;

    void Awake()
    {
        // In the editor and on other platforms, every Java handle below stays null.
        if (Application.platform == RuntimePlatform.Android)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
            _context = activity.Call<AndroidJavaObject>("getApplicationContext");
            sdkClass = new AndroidJavaClass("com.magic.lib.SDKAgent");
            umengClass = new AndroidJavaClass("com.umeng.analytics.game.UMGameAgent");
            umengEventClass = new AndroidJavaClass("com.umeng.analytics.MobclickAgent");

            adjustClass = new AndroidJavaClass("com.adjust.sdk.Adjust");

            facebookLikeClass = new AndroidJavaClass("com.alrirel.fblikelib.FBLikeManager");
        }
    }

    /// <summary>
    /// Does nothing when sdkClass is null; otherwise args are passed straight through as the static
    /// method's arguments.
    /// </summary>
    private void SafeCall(string method, params object[] args)
    {
        if (sdkClass != null)
            sdkClass.CallStatic(method, args);
    }

    /// <summary>
    /// Returns default(T) when sdkClass is null: false for bool, null for string.
    /// </summary>
    private T SafeCall<T>(string method, params object[] args)
    {
        if (sdkClass != null)
            return sdkClass.CallStatic<T>(method, args);

        return default(T);
    }

    public void InitSDKOnCreate()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_InitSDKOnCreate));
    }

    private void _InitSDKOnCreate()
    {
        SafeCall("onCreate", activity);
    }

    public void ShowExit()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowExit));
    }

    private void _ShowExit()
    {
        SafeCall("showExit", activity, new AndroidJavaObject("magic.android.sdk.MSDKExitListener"));
    }

    public void ShowInterstitial()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial));

    }

    private void _ShowInterstitial()
    {
        SafeCall("showInterstitial", "main");
    }

    /// <summary>
    /// Type 1 and type 2 pick callbacks that pass true, the type number and "main". Any other value
    /// falls back to the one-argument call, so ShowInterstitial(3) behaves like ShowInterstitial().
    /// </summary>
    public void ShowInterstitial(int type)
    {
        if (activity != null)
        {
            switch (type)
            {
                case 1:
                    activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitialFirst));
                    break;
                case 2:
                    activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitialSecond));
                    break;
                default:
                    activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowInterstitial));
                    break;
            }
        }
    }

    private void _ShowInterstitialFirst()
    {
        SafeCall("showInterstitial", true, 1, "main");
    }

    private void _ShowInterstitialSecond()
    {
        SafeCall("showInterstitial", true, 2, "main");
    }

    public void BeginShowInterstitial()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_BeginShowInterstitial));
    }

    private void _BeginShowInterstitial()
    {

        SafeCall("showInterstitial", "home");
    }

    public void SetHomeShowInterstitial(bool type)
    {
        // Two callbacks are needed because the runnable cannot carry the bool.
        if (activity != null)
        {
            if (type)
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_SetHomeShowInterstitialOn));
            else
                activity.Call("runOnUiThread", new AndroidJavaRunnable(_SetHomeShowInterstitialOff));
        }
    }

    private void _SetHomeShowInterstitialOn()
    {
        SafeCall("setHomeShowInterstitial", true);
    }

    private void _SetHomeShowInterstitialOff()
    {
        SafeCall("setHomeShowInterstitial", false);
    }

    public void ShowNative(int width, int height, int x, int y, string page)
    {
        // The fields must be set before scheduling, because _ShowNative reads them only when the
        // UI thread runs it.
        _nativeWidth = width;
        _nativeHeight = height;
        _nativeX = x;
        _nativeY = y;
        _nativePage = page;

        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowNative));
    }

    private void _ShowNative()
    {
        SafeCall("showNative", activity, _nativeWidth, _nativeHeight, _nativeX, _nativeY, _nativePage);
    }

    public void HideNative()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_HideNative));
    }

    private void _HideNative()
    {
        SafeCall("hideNative", activity);
    }

    public void ShowBanner()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBanner));
    }

    private void _ShowBanner()
    {
        SafeCall("showBanner", activity);
    }

    public void ShowBannerTop()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowBannerTop));
    }

    private void _ShowBannerTop()
    {
        // Same Java method as _ShowBanner, with an extra int argument.
        SafeCall("showBanner", activity, 48);
    }

    public void HideBanner()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_HideBanner));
    }

    private void _HideBanner()
    {
        SafeCall("hideBanner", activity);
    }

    public void ShowVideo()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_ShowVideo));
    }

    private void _ShowVideo()
    {
        SafeCall("showVideo", "main");
    }

    /// <summary>
    /// Runs synchronously rather than on the UI thread. It returns false off Android, and false
    /// when sdkClass is null.
    /// </summary>
    public bool HasVideo()
    {
        bool result = false;

        if (activity != null)
        {
            result = SafeCall<bool>("hasVideo", "main");
        }
        else
        {
            result = false;
        }

        return result;
    }

    public string GetOnlineParam(string key)
    {
        // Off Android this returns string.Empty rather than null.
        if (activity != null)
        {
            return SafeCall<string>("getOnlineParam", key);
        }

        return string.Empty;
    }

    public bool HasTaskList()
    {
        if (activity != null)
        {
            return SafeCall<bool>("hasOffer", 0, true, null);
        }

        return false;
    }

    /// <summary>
    /// Sends the request synchronously with a leading 0 and the caller's enterType string, such as
    /// the TaskEnterType constants.
    /// </summary>
    public void ShowTaskOffer(string enterType)
    {
        if (activity != null)
        {
            Debug.Log("调用JAVA端API--ShowTaskOffer--enterType=" + enterType);
            SafeCall("showOffer", 0, enterType);
        }
    }


    public void StatisticalWindowEvent(string type)
    {
        if (activity != null)
        {
            Debug.Log("调用JAVA端API--statisticalWindowEvent--type=" + type);
            SafeCall("statisticalWindowEvent", type);
        }
    }

    /// <summary>
    /// Defaults to true, so callers off Android get true.
    /// </summary>
    public bool GetCheckCtrl()
    {
        bool state = true;
        if (activity != null)
            state = SafeCall<bool>("getCheckCtrl");
        Debug.Log("<color=red>getCheckCtrl = " + state + "</color>");
        return state;
    }

    public void Exit()
    {
        if (activity != null)
            activity.Call("runOnUiThread", new AndroidJavaRunnable(_Exit));
    }

    private void _Exit()
    {
        SafeCall("exit", activity);
    }

    public void AdjustEvent(string eventName)
    {
        if (adjustClass != null)
        {
            // Each call builds a new Java event object from the token and passes it to the static
            // trackEvent. The log line follows with no result checked.
            AndroidJavaObject adjustEvent = new AndroidJavaObject("com.adjust.sdk.AdjustEvent", eventName);
            adjustClass.CallStatic("trackEvent", adjustEvent);
            Debug.Log("Adjust统计事件ID ： " + eventName + " , 发送成功！");
        }
    }

    public bool IsDevAdOn()
    {
        return false;
    }

    public void DevAdClick()
    {
    }

    /// <summary>
    /// These helpers check only umengClass, not activity, so level and pay events are sent whenever
    /// that class was resolved.
    /// </summary>
    private void UmengSafeCall(string method, params object[] args)
    {
        if (umengClass != null)
            umengClass.CallStatic(method, args);
    }

    private T UmengSafeCall<T>(string method, params object[] args)
    {
        if (umengClass != null)
            return umengClass.CallStatic<T>(method, args);

        return default(T);
    }

    //记录进度触发
    public void startLevel(string EventId)
    {
        Debug.Log("<color=yellow>startLevel" + EventId + "</color>");
        UmengSafeCall("startLevel", EventId);
    }

    //完成进度
    public void finishLevel(string EventId)
    {
        Debug.Log("<color=yellow>finishLevel" + EventId + "</color>");
        UmengSafeCall("finishLevel", EventId);
    }

    // 完成fail
    public void failLevel(string EventId)
    {
        Debug.Log("<color=yellow>failLevel" + EventId + " </color>");
        UmengSafeCall("failLevel", EventId);
    }
    /// <summary>
    /// Java receives money, itemID, number, gameMoney and source in that order; source is 1 unless
    /// given.
    /// </summary>
    public void UMAnalayzForPaySuccess(double money, string itemID, int number, double gameMoney, int source = 1)
    {
        Debug.Log("<color=yellow>money =" + money + ",itemID = " + itemID + ",number = "
            + number+",gameMoney = "+ gameMoney + ",source = " + source + " </color>");
        UmengSafeCall("pay", money, itemID, number, gameMoney, source);
    }
    /**************************************UMengEvent事件统计******************************************/

    private void UmengEventSafeCall(string method, params object[] args)
    {
        if (umengEventClass != null)
            umengEventClass.CallStatic(method, args);
    }

    private T UmengEventSafeCall<T>(string method, params object[] args)
    {
        if (umengEventClass != null)
            return umengEventClass.CallStatic<T>(method, args);

        return default(T);
    }
    /// <summary>
    /// Requires activity because it is passed as the first Java argument, ahead of the id and
    /// parameter.
    /// </summary>
    public void onEvent(string eventId, string param)
    {
        Debug.Log("<color=yellow>onEvent : " + eventId + "  |  " + param + "</color>");


        if (activity != null)
        {
            UmengEventSafeCall("onEvent", activity, eventId, param);
        }
    }

    /// <summary>
    /// 自定义事件统计1.0
    /// </summary>
    /// <param name="eventId"></param>
    public void onEvent(string eventId)
    {
        Debug.Log("<color=yellow>onEvent : " + eventId + "</color>");

        if (activity != null)
        {
            UmengEventSafeCall("onEvent", activity, eventId);
        }
    }

    private void FacebookLikeSafeCall(string method, params object[] args)
    {
        if (facebookLikeClass != null)
        {
            facebookLikeClass.CallStatic(method, args);
        }
    }

    /// <summary>
    /// The activity and URL are forwarded unchanged; nothing happens unless both the activity and
    /// the helper class exist.
    /// </summary>
    public void OpenFacebook(string url)
    {
        if (activity != null)
            FacebookLikeSafeCall("openFacebook", activity, url);
    }

    // 调用安卓原生showToast
    public void ShowAndroidToast(string data)
    {
        // Both the activity, for scheduling, and the context, for makeText, are needed. If either
        // is null, no toast is shown.
        if (activity != null && _context != null)
        {
            // A null or empty string becomes "error", so the toast never shows blank text.
            if (string.IsNullOrEmpty(data))
            {
                _toastData = "error";
            }
            else
            {
                _toastData = data;
            }

            // The lambda captures this local copy, so a later call that changes _toastData before
            // the UI thread runs cannot change this toast's text.
            string toastData = _toastData;
            activity.Call("runOnUiThread", new AndroidJavaRunnable(() => _showToast(toastData)));
        }
    }

    private void _showToast(string toastData)
    {
        // This runs on the UI thread. It wraps the text in a java.lang.String, reads the
        // LENGTH_SHORT duration from the Toast class and shows the result.
        AndroidJavaClass Toast = new AndroidJavaClass("android.widget.Toast");
        AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", toastData);
        AndroidJavaObject javaObject = Toast.CallStatic<AndroidJavaObject>("makeText", _context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
        javaObject.Call("show");
    }
}
