/*
 * Tracks one batch of bundle loads and turns it into a progress value. While in the Adding state,
 * AddListenerTarget registers bundle loaders by short path. StartLoad runs the delegate that
 * issues the loads and moves to Loading. DoUpdate averages the loaders' progress, can hand the
 * second half to a subclass init step, then calls LoadComplete and returns to Adding. The progress
 * property scales the result by this batch's share of a larger load.
 */
using System;
using System.Collections.Generic;

public class WBatchLoader : WLogic
{
    private EAssetLoaderState _currentState;

    private bool _needIniting;

    private Action _assetParseDelegate;

    private bool _loadComplete;

    private float _tempProgress;

    private float _requestProgress = 1;

    Dictionary<string, WBundleLoader> _allRequestDict = new Dictionary<string, WBundleLoader>();

    public WBatchLoader(float requestProgress, Action assetParseDelegate, bool needIniting = false)
    {
        _requestProgress = requestProgress;
        _assetParseDelegate = assetParseDelegate;
        _needIniting = needIniting;
    }

    public EAssetLoaderState currentState { get { return _currentState; } }

    public Action assetParseDelegate { get { return _assetParseDelegate; } }

    public bool loadComplete { get { return _loadComplete; } }

    /// <summary>
    /// Example: two loaders at 1 and 0.5 with initing average 0.75, halve to 0.375, and with a
    /// share of 0.75 report 0.28125.
    /// </summary>
    public virtual float progress { get { return _tempProgress * _requestProgress; } }

    //添加监听对象
    public void AddListenerTarget(WBundleLoader info)
    {
        // Targets are accepted only in the Adding state and only once per short path.
        if (_currentState == EAssetLoaderState.Adding)
        {
            if (!_allRequestDict.ContainsKey(info.bundleInfo.shortPath))
            {
                _allRequestDict.Add(info.bundleInfo.shortPath, info);
            }
        }
    }

    //开始加载
    public void StartLoad()
    {
        // The delegate runs before the switch to Loading, so any listener targets it registers
        // still see the Adding state.
        if (assetParseDelegate != null)
        {
            assetParseDelegate();
        }

        _currentState = EAssetLoaderState.Loading;
    }

    //更新
    public override void DoUpdate()
    {
        switch (_currentState)
        {
            case EAssetLoaderState.Adding:
                //需等待子类 StartLoad 执行
                break;
            case EAssetLoaderState.Loading:

                // An empty batch counts as fully loaded.
                if (_allRequestDict.Count <= 0)
                {
                    _tempProgress = 1;
                }
                else
                {
                    _tempProgress = 0;
                    foreach (var temp in _allRequestDict)
                    {
                        _tempProgress += temp.Value.progress;
                    }

                    _tempProgress = _tempProgress / _allRequestDict.Count;
                }

                if (_needIniting)
                {
                    _tempProgress *= 0.5f;
                    // Initing starts only when the average before halving is exactly 1, so the
                    // halved value is exactly 0.5.
                    if (_tempProgress == 0.5f)
                    {
                        DoAssetIniting();
                        _currentState = EAssetLoaderState.Initing;
                    }
                }
                else
                {
                    if (_tempProgress >= 1.0f)
                    {
                        _currentState = EAssetLoaderState.Completed;
                    }
                }
                break;
            case EAssetLoaderState.Initing:

                // The init step fills the second half: an init progress of 0.6 gives 0.8.
                _tempProgress = 0.5f + GetInitingProgress() * 0.5f;
                if (_tempProgress >= 1)
                {
                    _currentState = EAssetLoaderState.Completed;
                }

                break;
            case EAssetLoaderState.Completed:
                {
                    // _loadComplete stays true after the reset to Adding, and _tempProgress keeps
                    // its last value, so a finished batch still reports its full share.
                    _loadComplete = true;
                    LoadComplete();
                    _allRequestDict.Clear();

                    _currentState = EAssetLoaderState.Adding;
                    break;
                }
        }
    }

    //资源初始化回调
    protected virtual void DoAssetIniting()
    {
    }

    //获取资源初始化进度
    protected virtual float GetInitingProgress()
    {
        return 1;
    }

    //加载完毕
    protected virtual void LoadComplete()
    {
    }
}
