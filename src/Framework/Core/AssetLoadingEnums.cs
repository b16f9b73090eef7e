/// <summary>
/// 加载单元状态
/// </summary>
public enum BundleUnitState
{
    /// <summary>
    /// 就绪
    /// </summary>
    READY,
    /// <summary>
    /// 加载中
    /// </summary>
    LOADING,
    /// <summary>
    /// 加载AssetBundle
    /// </summary>
    LOAD_BUNDLE,
    /// <summary>
    /// 加载具体的资源
    /// </summary>
    LOAD_ASSET,
    /// <summary>
    /// 加载完成
    /// </summary>
    LOAD_COMPLETED
}

/// <summary>
/// Initing is declared after Loading, so it has the larger value.
/// </summary>
public enum EAssetLoaderState
{
    /// <summary>
    /// 等待
    /// </summary>
    Adding,
    /// <summary>
    /// 加载中
    /// </summary>
    Loading,
    /// <summary>
    /// 初始化中
    /// </summary>
    Initing,
    /// <summary>
    /// 加载完成
    /// </summary>
    Completed,
}

public enum EAssetsUpdateMode
{
    Request,
    Auto,
    Wifi,
    Off,
}

/// <summary>
/// Min (0) and Max (2) sit either side of Resources (1); adding entries between them keeps Max
/// last.
/// </summary>
public enum EResourcesProject
{
    Min,
    Resources,
    Max,
}

public enum ERetrieveType
{
    ToPool,
    ToDestroy,
    ToDestroyAndUnLoad,
}

public enum EWMultBatchLoaderState
{
    Waiting,
    Loading,
    Complete,
}

public enum UIAssetType
{
    Panel,
    UIFont,
    Component,
    Atlas,
    UIEffect,
    Texture,
}
