/// <summary>
/// Entry types are plain string constants rather than an enum, so any string can be passed where
/// one is expected. Each OFFER_ON_* value is "offer_on_" plus its source entry's value, e.g.
/// "offer_on_" + GAME_OVER gives "offer_on_gameover". Const values are copied into calling
/// assemblies at compile time, so those assemblies must be rebuilt if a value changes.
/// </summary>
public class TaskEnterType
{
	/// <summary>
    /// 未知使用类型
    /// </summary>
    public const string UN_KNOW = "un_know";

    /// <summary>
    /// 直接请求的任务列表
    /// </summary>
    public const string OFFER = "offer";

    /// <summary>
    /// 查看更多任务，获得广告列表
    /// </summary>
    public const string MORE = "more";

    /// <summary>
    /// 弹出特定广告窗口
    /// </summary>
    public const string ONE_TASK = "oneTask";

    /// <summary>
    /// SDK ICON广告图标
    /// </summary>
    public const string SDK_ICON = "skd_icon";

    /// <summary>
    /// 直接请求某次的任务列表（结束页）
    /// </summary>
    public const string GAME_OVER = "gameover";

    /// <summary>
    /// 直接请求某次的任务列表（开始页）
    /// </summary>
    public const string GAME_START = "gamestart";

    /// <summary>
    /// 直接请求某次的任务列表（商城页）
    /// </summary>
    public const string SHOP = "shop";

    /// <summary>
    /// 点击native广告进入弹窗
    /// </summary>
    public const string SDK_NATIVE = "sdk_native";

    /// <summary>
    /// 点击banner广告进入弹窗
    /// </summary>
    public const string SDK_BANNER = "sdk_banner";

    /// <summary>
    /// 点击全屏广告进入弹窗
    /// </summary>
    public const string SDK_INTERSTITIAL = "sdk_interstitial";

    /// <summary>
    /// 通过查看任务请求
    /// </summary>
    public const string OFFER_ON_MORE = "offer_on_more";

    /// <summary>
    /// 通过请求查看任务列表（结束页）
    /// </summary>
    public const string OFFER_ON_GAME_OVER = "offer_on_gameover";

    /// <summary>
    /// 通过请求查看任务列表（开始页）
    /// </summary>
    public const string OFFER_ON_GAME_START = "offer_on_gamestart";

    /// <summary>
    /// 通过请求查看任务列表（商城页）
    /// </summary>
    public const string OFFER_ON_SHOP = "offer_on_shop";
}

/// <summary>
/// These values are mixed-case and begin with "Pre_". String == comparison in C# is case-sensitive,
/// so the exact casing must be kept.
/// </summary>
public class TaskWindowEventType
{
    /// <summary>
    /// 没有上报窗口统计的类型
    /// </summary>
    public const string UN_KONW = "unKnow";

    /// <summary>
    /// 弹框请求接口，加载前
    /// </summary>
    public const string PRE_SHOW_WINDOW = "Pre_ShowWindow";
    /// <summary>
    /// 点击激励视频
    /// </summary>
    public const string PRE_CLICK_VIDEO = "Pre_ClickVideo";
    /// <summary>
    /// 点击任务墙
    /// </summary>
    public const string PRE_CLICK_OFFER = "Pre_ClickOffer";
    /// <summary>
    /// 点击关闭按钮，关闭窗口
    /// </summary>
    public const string PRE_CLICK_CLOSE = "Pre_ClickClose";
    /// <summary>
    /// 请求了当次的任务，没数据
    /// </summary>
    public const string PRE_SHOW_WINDOW_NO_TASK = "Pre_ShowWindow_NoTask";
}
