/// <summary>
/// Holds the string constants naming ad types, ad message types and page types that are exchanged
/// with the SDK.
/// </summary>
public class MagicConst
{
    //广告类型
    public const string TYPE_INTERSTITIAL = "interstitial";
    public const string TYPE_VIDEO = "video";
    //广告方法名称 ===================应用场景看onAdClicked与onAdClosed；其他的都是同一个回调
    public const string MT_onAdError = "onAdError";
    public const string MT_onAdShow = "onAdShow";
    public const string MT_onAdClicked = "onAdClicked";
    public const string MT_onAdClosed = "onAdClosed";
    public const string MT_onRewarded = "onRewarded";// video 

    //页面类型
    public const string PAGE_GIFT = "gift";
    public const string PAGE_HOME = "home";
    public const string PAGE_MAIN = "main";
    public const string PAGE_SUCCESS = "success";
    public const string PAGE_FAIL = "failed";
    public const string PAGE_PAUSE = "pause";
    public const string PAGE_EXIT = "exit";
    public const string PAGE_LOADING = "loading";
    public const string PAGE_OTHER = "other";
    public const string PAGE_PASS = "pass";
    public const string PAGE_SWITCHIN = "switchin";
    public const string PAGE_APPOUT = "appout";
}
