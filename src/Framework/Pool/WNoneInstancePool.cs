/*
 * Keeps one loaded asset per short path, without making instances, and hands it to queued
 * callbacks. Preload and GetObjectNoSync queue a callback and its arguments under the path. They
 * then either wait for a load already running or request the path's bundles. OnAssetLoadBack
 * stores the result in _path2Asset and clears the path from _inLoadingAssets. DoUpdate then runs
 * and drops each queue whose path is stored or empty, so callbacks run from DoUpdate or DoClean
 * and never inside the call that queued them. UnLoadAsset and DoClean drop queues and destroy
 * stored assets, and a load that arrives after its path left _inLoadingAssets is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 无实例对象池基类
/// </summary>
public abstract class WNoneInstancePool : WBasePool
{
    public WNoneInstancePool(string pollName) : base(pollName)
    {
        // The group root goes on the render-object layer, and OnAssetLoadBack copies this layer
        // onto loaded GameObjects.
        _groupRoot.layer = (int)ERenderLayer.RL_RenderObj;
    }

    //--更新
    public override void DoUpdate()
    {
        // Keys are copied first because entries are removed from the dictionary inside the loop.
        List<string> callBackKeyList = _path2PreLoadCallBack.Keys.ToDynList();
        foreach (string shortPath in callBackKeyList)
        {
            // An empty path never loads, so its callbacks are flushed on the next update without
            // an asset.
            if (_path2Asset.ContainsKey(shortPath) || shortPath == string.Empty)
            {
                // The callback list and the argument list grow together, index for index. This is
                // why null callbacks are still queued: skipping one would shift every later
                // argument array onto the wrong callback.
                for (int i = 0; i < _path2PreLoadCallBack[shortPath].Count; i++)
                {
                    if (_path2PreLoadCallBack[shortPath][i] != null)
                        _path2PreLoadCallBack[shortPath][i](shortPath, _path2PreLoadCallBackArgs[shortPath][i]);
                }
                _path2PreLoadCallBack.Remove(shortPath);
                _path2PreLoadCallBackArgs.Remove(shortPath);
            }
        }

        callBackKeyList = _path2GetObjectCallBack.Keys.ToDynList();
        foreach (string shortPath in callBackKeyList)
        {
            if (_path2Asset.ContainsKey(shortPath) || shortPath == string.Empty)
            {
                for (int i = 0; i < _path2GetObjectCallBack[shortPath].Count; i++)
                {
                    // For the empty path the callback gets a null asset instead of a lookup, since
                    // no entry exists for it.
                    if (_path2GetObjectCallBack[shortPath][i] != null)
                        _path2GetObjectCallBack[shortPath][i](shortPath, shortPath == string.Empty ? null : _path2Asset[shortPath], _path2GetObjectCallBackParams[shortPath][i]);
                }
                _path2GetObjectCallBack.Remove(shortPath);
                _path2GetObjectCallBackParams.Remove(shortPath);
            }
        }
    }

    //--预载资源
    public override void Preload(string shortPath, uint count = 1, System.Action<string, object[]> callBack = null, params object[] args)
    {
        // Null and empty paths share the empty-string key, which DoUpdate flushes without loading.
        if (string.IsNullOrEmpty(shortPath))
        {
            shortPath = string.Empty;
        }
        
        if (!_path2PreLoadCallBack.ContainsKey(shortPath))
        {
            _path2PreLoadCallBack.Add(shortPath, new List<System.Action<string, object[]>>());
        }
        _path2PreLoadCallBack[shortPath].Add(callBack);

        if (!_path2PreLoadCallBackArgs.ContainsKey(shortPath))
        {
            _path2PreLoadCallBackArgs.Add(shortPath, new List<object[]>());
        }
        _path2PreLoadCallBackArgs[shortPath].Add(args);

        // The callback is queued before this check, so a second request for a path already loading
        // only waits for the first load.
        if (_inLoadingAssets.Contains(shortPath) || shortPath == string.Empty)
        {
            return;
        }

        // A path already stored needs no load; its queued callback fires on the next DoUpdate.
        if (_path2Asset.ContainsKey(shortPath))
        {
            // A stored Unity object that has been destroyed compares equal to null, so its entry
            // is dropped and the asset is loaded again.
            if (_path2Asset[shortPath] != null)
            {
                return;
            }

            _path2Asset.Remove(shortPath);
        }

        _inLoadingAssets.Add(shortPath);

        List<BundleInfo> infoList = shortPath.GetAssetDependInfoList();
        // Bundles are requested from the last entry down to index 0, so entry 0 is requested after
        // the others. Only entry 0 reports back to OnAssetLoadBack, with the two flags each
        // subclass sets.
        for (int i = infoList.Count - 1; i >= 0; i--)
        {
            if (i == 0)
            {
                WEntry.instance.GetManager<WLoadManager>().LoadBundle(infoList[i], OnAssetLoadBack, mainAssetIsDependAsset, true, saveMainAssetBundle);
            }
            else
            {
                WEntry.instance.GetManager<WLoadManager>().LoadBundle(infoList[i], null, true, false, true);
            }
        }
    }

    //--获取资源对象，阻塞
    public override T GetObjectSync<T>(string shortPath)
    {
        // Only reads what is already stored: nothing is loaded, and a missing path or an asset of
        // another type gives null.
        Object asset = null;
        _path2Asset.TryGetValue(shortPath, out asset);
        return asset as T;
    }

    //--获取资源对象，非阻塞
    public override void GetObjectNoSync(string shortPath, System.Action<string, Object, object[]> callBack = null, params object[] callBackArgs)
    {
        // Same queueing as Preload, but these callbacks later receive the stored asset.
        if (string.IsNullOrEmpty(shortPath))
        {
            shortPath = string.Empty;
        }

        if (!_path2GetObjectCallBack.ContainsKey(shortPath))
        {
            _path2GetObjectCallBack.Add(shortPath, new List<System.Action<string, Object, object[]>>());
        }
        if (!_path2GetObjectCallBackParams.ContainsKey(shortPath))
        {
            _path2GetObjectCallBackParams.Add(shortPath, new List<object[]>());
        }
        _path2GetObjectCallBack[shortPath].Add(callBack);
        _path2GetObjectCallBackParams[shortPath].Add(callBackArgs);

        if (_inLoadingAssets.Contains(shortPath) || shortPath == string.Empty)
        {
            return;
        }

        if (_path2Asset.ContainsKey(shortPath) && _path2Asset[shortPath] != null)
        {
            return;
        }

        if (_path2Asset.ContainsKey(shortPath))
        {
            _path2Asset.Remove(shortPath);
        }

        _inLoadingAssets.Add(shortPath);

        List<BundleInfo> infoList = shortPath.GetAssetDependInfoList();
        for (int i = infoList.Count - 1; i >= 0; i--)
        {
            if (i == 0)
            {
                WEntry.instance.GetManager<WLoadManager>().LoadBundle(infoList[i], OnAssetLoadBack, mainAssetIsDependAsset, true, saveMainAssetBundle);
            }
            else
            {
                WEntry.instance.GetManager<WLoadManager>().LoadBundle(infoList[i], null, true, false, true);
            }

        }
    }

    public virtual void RetrieveObject(Object obj, ERetrieveType retrieveType = ERetrieveType.ToPool)
    {
    }

    //--释放资源
    public override void UnLoadAsset(string shortPath)
    {
        // Null or empty paths are ignored, so the empty key's queued callbacks stay for DoUpdate.
        if (string.IsNullOrEmpty(shortPath))
        {
            return;
        }

        // Leaving the loading list means a load still in flight is destroyed by OnAssetLoadBack
        // when it arrives. Queued callbacks are dropped here without being called, unlike in
        // DoClean.
        if (_inLoadingAssets.Contains(shortPath))
        {
            _inLoadingAssets.Remove(shortPath);
        }
        if (_path2PreLoadCallBack.ContainsKey(shortPath))
        {
            _path2PreLoadCallBack.Remove(shortPath);
        }
        if (_path2PreLoadCallBackArgs.ContainsKey(shortPath))
        {
            _path2PreLoadCallBackArgs.Remove(shortPath);
        }
        if (_path2GetObjectCallBack.ContainsKey(shortPath))
        {
            _path2GetObjectCallBack.Remove(shortPath);
        }
        if (_path2GetObjectCallBackParams.ContainsKey(shortPath))
        {
            _path2GetObjectCallBackParams.Remove(shortPath);
        }

        if (_path2Asset.ContainsKey(shortPath))
        {
            if (_path2Asset[shortPath] != null)
            {
                // Passing true allows destroying the asset itself; the cached bundle for the path
                // is released after it.
                Object.DestroyImmediate(_path2Asset[shortPath], true);
                WEntry.instance.GetManager<WLoadManager>().UnLoadCacheBundle(shortPath, true);
            }
            _path2Asset.Remove(shortPath);
        }

        base.UnLoadAsset(shortPath);
    }

    public override bool MarkAssetIgnoreWhenClean(string shortPath)
    {
        // Repeated marks add the path once; DoClean then skips it in both passes.
        if (!_ignorePathListWhenClean.Contains(shortPath))
        {
            _ignorePathListWhenClean.Add(shortPath);
        }

        return base.MarkAssetIgnoreWhenClean(shortPath);
    }

    //--清理
    public override void DoClean()
    {
        //正在加载列表
        string tempPath;
        List<System.Action<string, object[]>> callBackA = null;
        List<System.Action<string, Object, object[]>> callBackB = null;
        List<object[]> callBackArgs = null;

        // First pass: each loading path that is not ignored has its callbacks answered and leaves
        // the loading list, so its late result is destroyed on arrival.
        for (int i = 0, cnt = _inLoadingAssets.Count; i < cnt; i++)
        {
            tempPath = _inLoadingAssets[i];
            if (!_ignorePathListWhenClean.Contains(tempPath))
            {
                // Preload callbacks run only if their argument list exists too; otherwise they are
                // removed without being called.
                if (_path2PreLoadCallBack.TryGetValue(tempPath, out callBackA))
                {
                    if (_path2PreLoadCallBackArgs.TryGetValue(tempPath, out callBackArgs))
                    {
                        for (int k = 0, cnt1 = callBackA.Count; k < cnt1; k++)
                        {
                            if (callBackA[k] != null)
                            {
                                callBackA[k](tempPath, callBackArgs[k]);
                            }
                        }

                        _path2PreLoadCallBackArgs.Remove(tempPath);
                    }
                    _path2PreLoadCallBack.Remove(tempPath);
                }

                if (_path2GetObjectCallBack.TryGetValue(tempPath, out callBackB))
                {
                    if (_path2GetObjectCallBackParams.TryGetValue(tempPath, out callBackArgs))
                    {
                        for (int k = 0, cnt1 = callBackB.Count; k < cnt1; k++)
                        {
                            if (callBackB[k] != null)
                            {
                                // Get callbacks receive a null asset, since this load will not be
                                // kept.
                                callBackB[k](tempPath, null, callBackArgs[k]);
                            }
                        }

                        _path2GetObjectCallBackParams.Remove(tempPath);
                    }
                    _path2GetObjectCallBack.Remove(tempPath);
                }

                // Removing at i shifts later entries down, so i and cnt step back to read the
                // entry that moved into slot i. Example: with three paths and the first removed,
                // the old second path is read next at index 0.
                _inLoadingAssets.RemoveAt(i);
                i--;
                cnt--;
            }
        }

        //已加载列表
        List<string> pathList = _path2Asset.Keys.ToDynList();
        // Second pass: each stored asset that is not ignored is destroyed with its cached bundle
        // and its entry removed.
        for (int i = 0, cnt = pathList.Count; i < cnt; i++)
        {
            tempPath = pathList[i];
            if (!_ignorePathListWhenClean.Contains(tempPath))
            {
                if (_path2Asset[tempPath] != null)
                {
                    Object.DestroyImmediate(_path2Asset[tempPath], true);
                    WEntry.instance.GetManager<WLoadManager>().UnLoadCacheBundle(tempPath, true);
                }

                _path2Asset.Remove(tempPath);
            }
        }
    }

    //资源加载回调
    protected override void OnAssetLoadBack(string shortPath, Object asset)
    {
        // Only results for paths still marked as loading are kept; anything else was cancelled by
        // UnLoadAsset or DoClean and is destroyed at once.
        if (_inLoadingAssets.Contains(shortPath))
        {
            // If the path is already stored, the earlier asset stays and this one is neither
            // stored nor destroyed.
            if (!_path2Asset.ContainsKey(shortPath))
            {
                _path2Asset.Add(shortPath, asset);
            }

            _inLoadingAssets.Remove(shortPath);

            if (asset is GameObject)
            {
                ((GameObject)asset).transform.SetParent(_groupRoot.transform);
                ((GameObject)asset).SetLayer(_groupRoot.layer, true);
            }
        }
        else
        {
            Object.DestroyImmediate(asset, true);
            WEntry.instance.GetManager<WLoadManager>().UnLoadCacheBundle(shortPath, true);
        }
    }
}
