/*
 * Queues asset bundle requests and drives them through download, bundle extraction and asset
 * loading, a step per processed frame. LoadBundle builds a WBundleLoader and marks it complete at
 * once for invalid or previously failed paths, or when the cache or dependency map already holds
 * the bundle. It then parks it either in the pending queue or, if the same bundle is already
 * queued or loading, in a wait list. Every second frame DoUpdate promotes pending loaders whose
 * dependencies are done, up to a configured cap, then advances each active one. On completion the
 * bundle is kept in the cache or dependency map or unloaded, the callback fires, and waiting
 * duplicates are served from the same result. Dependency bundles are released a second after all
 * queues empty outside the loading state, while cached bundles stay until UnLoadCacheBundle.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.Networking;

/// <summary>
/// One bundle node: path, hash, manifest flag and direct dependencies. The manager sets
/// loadComplete when the node's loader finishes, and that flag is what canLoad polls.
/// </summary>
public class BundleInfo
{
    #region Data
    public string bundleName;
    public bool isMainfest;
    public Hash128 hash128;
    public List<BundleInfo> directDependBundles = new List<BundleInfo>();
    public string shortPath;
    public bool loadComplete;
    public BundleInfo parentBundle;

    #endregion

    public BundleInfo(string bundleName_, bool isManifest_, Hash128 hash128_, BundleInfo parent_)
    {
        bundleName = bundleName_;
        isMainfest = isManifest_;
        hash128 = hash128_;
        parentBundle = parent_;
    }

    /// <summary>
    /// True when every direct dependency has loadComplete, and also for an empty list. Failed loads
    /// are marked complete too, so a dependent is not held back by a dependency that failed.
    /// </summary>
    public bool canLoad
    {
        get
        {
            foreach (BundleInfo bInfo in directDependBundles)
            {
                if (!bInfo.loadComplete)
                {
                    return false;
                }
            }
            return true;
        }
    }
}

/// <summary>
/// Per-request state that WLoadManager moves through BundleUnitState values; duplicate requests for
/// one bundle each get their own loader.
/// </summary>
public class WBundleLoader
{
    #region Data 
    public BundleInfo bundleInfo;
    public string fullPath;
    public string urlFullPath;
    public Action<string, UnityEngine.Object> loadBack;
    /// <summary>
    /// Download progress is scaled into 0..0.9, and the value is set to 1 on completion.
    /// </summary>
    public float progress;
    /// <summary>
    /// Counts failed downloads; the third failure ends retries.
    /// </summary>
    public byte failCount;
    public UnityEngine.Object unityObject;
    public BundleUnitState loadState;
    public UnityWebRequest www;
    public AssetBundle bundle;
    public bool asDepend;
    /// <summary>
    ///  是否请求asset
    /// </summary>
    public bool requestAsset;
    /// <summary>
    /// 是否放于缓存队列
    /// </summary>
    public bool cacheBundle;
    public float downloadStartTime;
    #endregion

    /// <returns>返回是否成功 加载asset</returns>
    public bool LoadBundleAsset()
    {
        // Only acts when an asset is requested, a bundle is held and no object is loaded yet, so
        // later calls are no-ops. A name containing ".bundle" loads one asset named by the
        // stripped file name: "ui/login.prefab.bundle" becomes "ui/login.prefab", then "login".
        // Any other name takes the first of all assets.
        if (requestAsset && bundle != null && unityObject == null)
        {
            if (bundle.name.Contains(".bundle"))
            {
                unityObject = bundle.LoadAsset(Path.GetFileNameWithoutExtension(bundle.name.Replace(".bundle", string.Empty)));
            }
            else
            {
                UnityEngine.Object[] assets = bundle.LoadAllAssets<UnityEngine.Object>();
                if (assets != null && assets.Length > 0)
                {
                    unityObject = assets[0];
                }
                else
                {
                    WLoadManager.LogError(string.Concat("资源包: ", bundle.name, " 不包含任何资源!"));
                }
            }
        }
        return unityObject != null;
    }
}

public class WLoadManager : WLogicManager
{
    #region  Data
    /// <summary>
    /// Loaders currently stepping through states; its size is capped by config.www_max_num when
    /// promoting.
    /// </summary>
    private List<WBundleLoader> _inLoadingLoaderQueue = new List<WBundleLoader>();
    /// <summary>
    /// Loaders waiting for a slot and for their dependencies, including ones already complete on
    /// arrival.
    /// </summary>
    private List<WBundleLoader> _needLoadingLoaderQueue = new List<WBundleLoader>();
    /// <summary>
    /// Finished dependency loaders kept so later requests reuse their bundle; they are all unloaded
    /// by ClearDependBundleList.
    /// </summary>
    private Dictionary<string, WBundleLoader> _path2DependBundle = new Dictionary<string, WBundleLoader>();
    /// <summary>
    /// Finished loaders whose bundles stay loaded until UnLoadCacheBundle removes them.
    /// </summary>
    private Dictionary<string, WBundleLoader> _path2CacheBundle = new Dictionary<string, WBundleLoader>();
    /// <summary>
    /// Duplicate requests parked until the identical in-flight loader completes in CheckWaitList.
    /// </summary>
    private List<WBundleLoader> _waitBundleLoaderUnits = new List<WBundleLoader>();
    private WBundleLoader updateLoader;
    private WTimer _waitClearDependTimer;
    /// <summary>
    /// Paths that failed three downloads; later requests for them complete immediately with a null
    /// object.
    /// </summary>
    private List<string> _netErrorAssetPathList = new List<string>();
    /// <summary>
    /// Paths whose download produced no AssetBundle; treated like network failures on later
    /// requests.
    /// </summary>
    private List<string> _cantLoadBundlePathList = new List<string>();
    #endregion
    public void LoadBundle(BundleInfo bundleInfo, Action<string, UnityEngine.Object> loadCallBack, bool asDepend = false, bool requestAsset = true, bool cacheBundle = false)
    {
        // 小写
        bundleInfo.shortPath = bundleInfo.shortPath.ToLower();

        // Shader bundles are always cached, so they are never released by the dependency cleanup.
        if (!cacheBundle && bundleInfo.shortPath.Contains(".shader"))
        {
            cacheBundle = true;
        }

        WBundleLoader _loader = new WBundleLoader();
        // The root is the server asset path or the packaged one, depending on config; the URL form
        // is escaped for UnityWebRequest.
        if (WEntry.instance.config.canGetServerAssets)
        {
            _loader.fullPath = WEntry.instance.config.server_asset_root_path + bundleInfo.shortPath;
        }
        else
        {
            _loader.fullPath = WEntry.instance.config.pack_asset_root_path + bundleInfo.shortPath;
        }
        _loader.urlFullPath = Uri.EscapeUriString(_loader.fullPath); 
        _loader.bundleInfo = bundleInfo;
        _loader.loadBack = loadCallBack;
        _loader.progress = 0;
        _loader.failCount = 0;
        _loader.asDepend = asDepend;
        _loader.requestAsset = requestAsset;
        _loader.cacheBundle = cacheBundle;
        // Invalid or known-bad paths are marked complete rather than dropped, so they still pass
        // through DoUpdate and the callback fires with a null object.
        if (!WEntry.instance.GetLogic<WMainfestPool>().IsValidShortPath(bundleInfo.shortPath))
        {
            _loader.loadState = BundleUnitState.LOAD_COMPLETED;
        }
        else if (_netErrorAssetPathList.Contains(bundleInfo.shortPath))
        {
            _loader.loadState = BundleUnitState.LOAD_COMPLETED;
        }
        else if (_cantLoadBundlePathList.Contains(bundleInfo.shortPath))
        {
            _loader.loadState = BundleUnitState.LOAD_COMPLETED;
        }
        if (_loader.loadState != BundleUnitState.LOAD_COMPLETED)// 检查 缓存队列
        {
            WBundleLoader cacheSameBundle = GetCacheBundle(_loader.bundleInfo.shortPath);
            if (cacheSameBundle != null)
            {
                // An asset request can reuse either a loaded object or a bundle, since
                // LoadBundleAsset can derive the object. A bundle-only request needs the bundle
                // itself.
                if ((requestAsset && (cacheSameBundle.unityObject != null || cacheSameBundle.bundle != null))
                    || (!requestAsset && cacheSameBundle.bundle != null))
                {
                    _loader.loadState = BundleUnitState.LOAD_COMPLETED;
                    _loader.cacheBundle = true;
                    _loader.bundle = cacheSameBundle.bundle;
                    _loader.unityObject = cacheSameBundle.unityObject;
                    _loader.LoadBundleAsset();
                }
            }
        }
        if (_loader.loadState != BundleUnitState.LOAD_COMPLETED)// 检查 依赖队列
        {
            WBundleLoader dependSameBundle = GetDependBundle(_loader.bundleInfo.shortPath);
            if (dependSameBundle != null)
            {
                if ((requestAsset && (dependSameBundle.unityObject != null || dependSameBundle.bundle != null))
                    || (!requestAsset && dependSameBundle.bundle != null))
                {
                    _loader.loadState = BundleUnitState.LOAD_COMPLETED;
                    _loader.asDepend = true;
                    _loader.bundle = dependSameBundle.bundle;
                    _loader.unityObject = dependSameBundle.unityObject;
                    _loader.LoadBundleAsset();
                    // A caching request moves the existing dependency entry into the cache map so
                    // ClearDependBundleList will not unload it.
                    if (cacheBundle)
                    {
                        _path2DependBundle.Remove(dependSameBundle.bundleInfo.shortPath);
                        _path2CacheBundle.Add(dependSameBundle.bundleInfo.shortPath, dependSameBundle);
                    }
                }
            }
        }
        // Even an already satisfied request goes through the pending queue, so its callback comes
        // later from DoUpdate (after its dependencies report complete), never inside this call. A
        // duplicate of a queued or loading bundle waits instead of downloading again.
        if (_loader.loadState == BundleUnitState.LOAD_COMPLETED || !IsSameAssetInLoading(bundleInfo.shortPath))
        {
            _needLoadingLoaderQueue.Add(_loader);
        }
        else
        {
            _waitBundleLoaderUnits.Add(_loader);
        }
        WMultBatchLoader currentLoader = WEntry.instance.GetManager<WSceneLoaderManager>().currentLoader;
        if (currentLoader != null)
        {
            currentLoader.AddListenerTarget(_loader);
        }
    }
    public override void DoUpdate()
    {
        // All queue work happens only on even frame counts.
        if (Time.frameCount % 2 == 0)
        {
            // Fills free slots in queue order, skipping loaders whose dependencies are unfinished.
            // Example: cap 4 with 3 active moves at most one loader. The i and count_ decrements
            // keep the index valid after RemoveAt.
            if (_inLoadingLoaderQueue.Count < WEntry.instance.config.www_max_num)
            {
                for (int i = 0, count_ = _needLoadingLoaderQueue.Count; i < count_; i++)
                {
                    if (_needLoadingLoaderQueue[i].bundleInfo.canLoad)
                    {
                        _inLoadingLoaderQueue.Add(_needLoadingLoaderQueue[i]);
                        _needLoadingLoaderQueue.RemoveAt(i);
                        i--;
                        count_--;
                        if (_inLoadingLoaderQueue.Count >= WEntry.instance.config.www_max_num) break;
                    }
                }
            }
            for (int i = 0, count_ = _inLoadingLoaderQueue.Count; i < count_; i++)
            {
                updateLoader = _inLoadingLoaderQueue[i];
                if (updateLoader != null)
                {
                    switch (updateLoader.loadState)
                    {
                        case BundleUnitState.READY:
                            // The manifest is cached by Unity under the stored manifest version
                            // number, other bundles under their hash128; a CRC of 0 skips the CRC
                            // check.
                            if (updateLoader.bundleInfo.isMainfest)
                            {
                                updateLoader.www = UnityWebRequest.GetAssetBundle(updateLoader.urlFullPath, (uint)PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString(), 0), 0);
                            }
                            else
                            {
                                updateLoader.www = UnityWebRequest.GetAssetBundle(updateLoader.urlFullPath, updateLoader.bundleInfo.hash128, 0);
                            }
                            updateLoader.www.Send();
                            updateLoader.downloadStartTime = Time.time;
                            updateLoader.loadState = BundleUnitState.LOADING;
                            break;

                        case BundleUnitState.LOADING:
                            // The final 10% of progress is reserved for the steps after download.
                            updateLoader.progress = Mathf.Clamp01(updateLoader.www.downloadProgress) * 0.9f;//90%
                            if (updateLoader.www.isDone)
                            {
                                if (string.IsNullOrEmpty(updateLoader.www.error))
                                {
                                    updateLoader.loadState = BundleUnitState.LOAD_BUNDLE;
                                }
                                else
                                {
                                    // Each failure disposes the request and returns to READY,
                                    // which sends a new request on the next processed frame. On
                                    // the third failure the path is blacklisted and the loader
                                    // completes with no bundle.
                                    updateLoader.failCount++;
                                    if (updateLoader.failCount >= 3)
                                    {
                                        if (!_netErrorAssetPathList.Contains(updateLoader.bundleInfo.shortPath))
                                        {
                                            _netErrorAssetPathList.Add(updateLoader.bundleInfo.shortPath);
                                        }
                                        LogError(string.Concat("加载资源出错 error: ", updateLoader.www.error, ", 资源包 full path:", updateLoader.fullPath));
                                        updateLoader.progress = 1;
                                        updateLoader.loadState = BundleUnitState.LOAD_COMPLETED;
                                    }
                                    else
                                    {
                                        updateLoader.loadState = BundleUnitState.READY;
                                    }
                                    updateLoader.www.Dispose();
                                    updateLoader.www = null;
                                }
                            }
                            break;
                        case BundleUnitState.LOAD_BUNDLE:
                            // A null result is recorded in _cantLoadBundlePathList, and LOAD_ASSET
                            // then loads nothing, so the callback receives null.
                            updateLoader.bundle = DownloadHandlerAssetBundle.GetContent(updateLoader.www);
                            updateLoader.www.Dispose();
                            updateLoader.www = null;
                            if (updateLoader.bundle == null)
                            {
                                if (!_cantLoadBundlePathList.Contains(updateLoader.bundleInfo.shortPath))
                                {
                                    _cantLoadBundlePathList.Add(updateLoader.bundleInfo.shortPath);
                                }
                            }
                            if (updateLoader.bundle == null)
                            {
                                LogError("资源包:" + updateLoader.bundleInfo.shortPath + " 加载完成,但是并没有 AssetBundle !!");
                            }
                            updateLoader.loadState = BundleUnitState.LOAD_ASSET;
                            break;
                        case BundleUnitState.LOAD_ASSET:
                            updateLoader.LoadBundleAsset();
                            updateLoader.loadState = BundleUnitState.LOAD_COMPLETED;
                            break;
                        // Cache takes precedence over depend. Setting loadComplete releases
                        // dependents waiting in canLoad, and waiters are served before the bundle
                        // may be unloaded, because they copy the bundle and may promote this
                        // loader into a map.
                        case BundleUnitState.LOAD_COMPLETED:
                            // 来加入 _cachBundle 或 _dependBundle 队列
                            if (updateLoader.cacheBundle)
                            {
                                if (GetCacheBundle(updateLoader.bundleInfo.shortPath) == null)
                                {
                                    _path2CacheBundle.Add(updateLoader.bundleInfo.shortPath, updateLoader);
                                }
                            }
                            else if (updateLoader.asDepend)
                            {
                                if (GetDependBundle(updateLoader.bundleInfo.shortPath) == null)
                                {
                                    _path2DependBundle.Add(updateLoader.bundleInfo.shortPath, updateLoader);
                                }
                            }
                            updateLoader.bundleInfo.loadComplete = true;
                            if (updateLoader.loadBack != null)
                            {
                                updateLoader.loadBack(updateLoader.bundleInfo.shortPath, updateLoader.unityObject);
                            }
                            CheckWaitList(updateLoader);
                            // A bundle kept in neither map is unloaded with Unload(false), freeing
                            // bundle data while already loaded assets stay alive.
                            if (updateLoader.bundle != null && GetCacheBundle(updateLoader.bundleInfo.shortPath) == null && GetDependBundle(updateLoader.bundleInfo.shortPath) == null)
                            {
                                updateLoader.bundle.Unload(false);
                                updateLoader.bundle = null;
                            }
                            updateLoader.progress = 1;
                            _inLoadingLoaderQueue.RemoveAt(i);
                            i--;
                            count_--;
                            break;
                    }
                }
                else
                {
                    // Null entries are dropped with the same index adjustment as completed ones.
                    _inLoadingLoaderQueue.RemoveAt(i);
                    i--;
                    count_--;
                }
            }
            // Cleanup runs only when nothing is pending or active and the game is outside
            // WLoadingState. The timer is started only if dependency bundles exist, and the clear
            // happens when it has expired on a later check.
            if (_inLoadingLoaderQueue.Count == 0 && _needLoadingLoaderQueue.Count == 0)
            {
                if (!WEntry.instance.gameMachine.isInState<WLoadingState>())//进入游戏后启动定时器 异步 清理
                {
                    if (_path2DependBundle.Count != 0 && _waitClearDependTimer == null)//1秒后清除依赖资源 释放内存
                    {
                        _waitClearDependTimer = new WTimer();
                        _waitClearDependTimer.SetTimer(1);
                    }
                    if (_waitClearDependTimer != null && _waitClearDependTimer.IsExpired(false))
                    {
                        _waitClearDependTimer = null;
                        ClearDependBundleList();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Serves every waiter whose bundle matches the finished loader. A waiter can upgrade the
    /// loader to cached (moving it out of the depend map), to depend-kept, or to asset-requested,
    /// and the cache upgrade skips the depend check for that waiter. Each waiter then shares the
    /// bundle and object, is marked complete and gets its callback.
    /// </summary>
    private void CheckWaitList(WBundleLoader info)
    {
        WBundleLoader w = null;
        for (int i = 0, count_ = _waitBundleLoaderUnits.Count; i < count_; i++)
        {
            w = _waitBundleLoaderUnits[i];
            if (isSameBundle(w.bundleInfo.shortPath, info.bundleInfo.shortPath))
            {
                if (!info.cacheBundle && w.cacheBundle)
                {
                    info.cacheBundle = true;
                    if (GetDependBundle(info.bundleInfo.shortPath) != null)
                    {
                        // The match may come from the shader file-name rule, so the entry is
                        // removed under its own stored key.
                        _path2DependBundle.Remove(GetDependBundle(info.bundleInfo.shortPath).bundleInfo.shortPath);
                    }
                    if (GetCacheBundle(info.bundleInfo.shortPath) == null)
                    {
                        _path2CacheBundle.Add(info.bundleInfo.shortPath, info);
                    }
                }
                else if (!info.asDepend && w.asDepend)
                {
                    info.asDepend = true;
                    if (GetDependBundle(info.bundleInfo.shortPath) == null)
                    {
                        _path2DependBundle.Add(info.bundleInfo.shortPath, info);
                    }
                }
                if (!info.requestAsset && w.requestAsset)
                {
                    info.requestAsset = true;
                    info.LoadBundleAsset();
                }
                w.bundle = info.bundle;
                w.unityObject = info.unityObject;
                w.progress = 1;
                w.LoadBundleAsset();
                w.bundleInfo.loadComplete = true;
                if (w.loadBack != null)
                {
                    w.loadBack(w.bundleInfo.shortPath, info.unityObject);
                }
                // Index and count are adjusted so the next waiter is not skipped after RemoveAt.
                _waitBundleLoaderUnits.RemoveAt(i);
                i--;
                count_--;
            }
        }
    }

    /// <summary>
    /// Checks both active and pending loaders with the same matching rule as the maps; the wait
    /// list itself is not checked.
    /// </summary>
    private bool IsSameAssetInLoading(string shortPath)
    {
        for (int i = 0, size = _inLoadingLoaderQueue.Count; i < size; i++)
        {
            if (isSameBundle(shortPath, _inLoadingLoaderQueue[i].bundleInfo.shortPath))
            {
                return true;
            }
        }
        for (int i = 0, size = _needLoadingLoaderQueue.Count; i < size; i++)
        {
            if (isSameBundle(shortPath, _needLoadingLoaderQueue[i].bundleInfo.shortPath))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 清除依赖资源包
    /// </summary>
    public void ClearDependBundleList()
    {
        // Keys are collected first because removing from a Dictionary during foreach throws.
        // Unload(false) keeps loaded asset objects alive.
        List<string> _list = new List<string>();
        foreach (KeyValuePair<string, WBundleLoader> pair in _path2DependBundle)
        {
            if (pair.Value.bundle != null)
            {
                pair.Value.bundle.Unload(false);
            }
            else
            {
                LogError("assetbundle has already released,path:" + pair.Key);
            }
            _list.Add(pair.Key);
        }
        foreach (string p in _list)
        {
            _path2DependBundle.Remove(p);
        }
    }

    /// <summary>
    /// Lookup does not lowercase, while LoadBundle stores lowercased keys, so non-shader paths must
    /// be passed in lowercase. With destroyAsset the held object is destroyed and the bundle
    /// unloads with true, also destroying objects loaded from it. Without it, only the bundle data
    /// is released.
    /// </summary>
    public void UnLoadCacheBundle(string shortPath, bool destroyAsset = true)
    {
        WBundleLoader cacheSameBundle = GetCacheBundle(shortPath);
        if (cacheSameBundle != null)
        {
            if (cacheSameBundle.unityObject != null && destroyAsset)
            {
                GameObject.DestroyImmediate(cacheSameBundle.unityObject, true);
                cacheSameBundle.unityObject = null;
            }
            if (cacheSameBundle.bundle != null)
            {
                cacheSameBundle.bundle.Unload(destroyAsset);
                cacheSameBundle.bundle = null;
            }
            _path2CacheBundle.Remove(cacheSameBundle.bundleInfo.shortPath);
        }
    }

    /// <summary>
    /// Non-shader paths must match exactly; shader paths match by file name after removing
    /// ".bundle". Example: "a/std.shader.bundle" and "b/std.shader.bundle" both give "std.shader"
    /// and count as the same bundle.
    /// </summary>
    public bool isSameBundle(string shortPath1, string shortPath2)
    {
        if (shortPath1 == shortPath2)
        {
            return true;
        }
        if (shortPath1.Contains(".shader") && shortPath2.Contains(".shader"))
        {
            return Path.GetFileName(shortPath1.Replace(".bundle", string.Empty)) == Path.GetFileName(shortPath2.Replace(".bundle", string.Empty));
        }
        return false;
    }

    /// <summary>
    /// Scans linearly instead of indexing by key so the shader file-name rule applies; returns the
    /// first match.
    /// </summary>
    public WBundleLoader GetCacheBundle(string shortPath)
    {
        foreach (KeyValuePair<string, WBundleLoader> data in _path2CacheBundle)
        {
            if (isSameBundle(data.Key, shortPath))
            {
                return data.Value;
            }
        }
        return null;
    }

    /// <summary>
    /// Same linear scan as GetCacheBundle, over the dependency map.
    /// </summary>
    public WBundleLoader GetDependBundle(string shortPath)
    {
        foreach (KeyValuePair<string, WBundleLoader> data in _path2DependBundle)
        {
            if (isSameBundle(data.Key, shortPath))
            {
                return data.Value;
            }
        }
        return null;
    }






    // 记录log
    #region Log 记录
    internal static void Log(string str)
    {
        Debug.Log(str);
    }
    internal static void LogWarning(string str)
    {
        Debug.LogWarning(str);
    }
    internal static void LogError(string str)
    {
        Debug.LogError(str);
    }
    #endregion
}
