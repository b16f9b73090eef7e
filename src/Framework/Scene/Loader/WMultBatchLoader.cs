/*
 * Runs a list of batch loaders one after another and sums their progress into one value. Loaders
 * are added only while Waiting, and Enter then switches to Loading. From then on DoUpdate updates
 * the current batch, starts the next unfinished one when that batch is done, and adds up every
 * loader's progress. Once the sum reaches 1, the next update calls LoadComplete, clears the list
 * and returns to Waiting.
 */
using System;
using System.Collections.Generic;

public class WMultBatchLoader : WLogic
{
    private EWMultBatchLoaderState _currentState;

    private WBatchLoader _currentBatch;

    private float _progress;
   
    List<WBatchLoader> _allBatchLoader = new List<WBatchLoader>();

    public WMultBatchLoader()
    {
    }

    public EWMultBatchLoaderState currentState { get { return _currentState; } }

    public float progress { get { return _progress; } }

    protected void AddLoader(WBatchLoader loader)
    {
        if (loader == null)
            return;

        if (_allBatchLoader.Contains(loader))
            return;

        // After Enter has switched the state, new loaders are rejected with an error, so
        // subclasses must add them before calling Enter.
        if (_currentState == EWMultBatchLoaderState.Waiting)
        {
            float tempProgress = 0;
            bool flag = false;
            for (int i = 0, cnt = _allBatchLoader.Count; i < cnt; i++)
            {
                // A loader whose delegate is already listed is logged as a duplicate and not
                // added.
                if (loader.assetParseDelegate == _allBatchLoader[i].assetParseDelegate)
                {
                    UnityEngine.Debug.LogError("重复的加载需求!");
                    flag = true;
                    break;
                }
                tempProgress += _allBatchLoader[i].progress;
            }

            if (flag == false)
            {
                // Compares against 1 the sum of the progress the listed loaders report at this
                // moment plus the new loader's.
                if ((tempProgress + loader.progress) > 1)
                {
                    UnityEngine.Debug.LogError("总进度大于1,当前不可追加下载任务!");
                    return;
                }

                _allBatchLoader.Add(loader);
            }
        }
        else
        {
            UnityEngine.Debug.LogError(string.Format("{0} 状态下不能再追加加载请求,{1}", _currentState, loader.ToString()));
        }
    }

    /// <summary>
    /// 添加监听的资源
    /// </summary>
    /// <param name="unit"></param>
    public void AddListenerTarget(WBundleLoader unit)
    {
        // Ignored while no batch is running.
        if (_currentBatch != null)
        {
            _currentBatch.AddListenerTarget(unit);
        }
    }

    //进入
    public virtual bool Enter(params object[] args)
    {
        if (_currentState == EWMultBatchLoaderState.Waiting)
        {
            _currentState = EWMultBatchLoaderState.Loading;
            return true;
        }

        return false;
    }

    //完成
    protected virtual void LoadComplete()
    {
    }

    //-------------------------------------------------------------------------
    //update

    public override void DoUpdate()
    {
        switch (_currentState)
        {
            case EWMultBatchLoaderState.Loading:
                //--处理子阶段的加载
                if (_currentBatch != null)
                {
                    // A finished batch is dropped here, and the loop below starts the next one in
                    // the same update.
                    if (_currentBatch.loadComplete)
                    {
                        _currentBatch = null;
                    }
                    else
                    {
                        _currentBatch.DoUpdate();
                    }
                }

                //--总体加载进度
                _progress = 0;
                for (int i = 0, cnt = _allBatchLoader.Count; i < cnt; i++)
                {
                    // Batches start in the order they were added, at most one per update, because
                    // after the first assignment _currentBatch is no longer null.
                    if (_currentBatch == null)
                    {
                        if (!_allBatchLoader[i].loadComplete)
                        {
                            _currentBatch = _allBatchLoader[i];
                            _currentBatch.StartLoad();
                        }
                    }

                    _progress += _allBatchLoader[i].progress;
                }
		//--进度完成判断
                if (_progress >= 1)
                {
                    _currentState = EWMultBatchLoaderState.Complete;
                }

                // Held below 1 until the Complete state sets it to 1. Example: shares of 0.75 and
                // 0.25 both done sum to 1; the state becomes Complete, and this update still
                // reports 0.99.
                _progress = Math.Min(_progress, 0.99f);

                break;
            case EWMultBatchLoaderState.Complete:
                {
                    _progress = 1;
                    //执行完成方法
                    LoadComplete();

                    // Clearing the list lets loaders with the same delegates be added again for
                    // the next load.
                    _allBatchLoader.Clear();
                    
                    _currentState = EWMultBatchLoaderState.Waiting;
                    break;
                }
        }
    }
}
