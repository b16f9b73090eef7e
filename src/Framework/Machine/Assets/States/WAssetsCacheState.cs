/*
 * Downloads and caches asset bundles in three stages, one frame at a time in DoUpdate: each
 * project's version-info bundle, then each usable project's AssetBundleManifest, then every bundle
 * those manifests list that Unity's cache does not already hold at the listed hash. Each stage
 * fills _waitingCacheList with CacheUnit entries. DoUpdate starts up to the configured number of
 * requests, collects finished ones and re-queues failures until the retry limit. Once both lists
 * are empty it calls the next stage's setup method. Subclasses supply the URL prefix through
 * _assets_root, and Leave is refused until the last stage has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Networking;
using System;

public abstract class WAssetsCacheState : WGameState
{
    /// <summary>
    /// Stages run in declaration order; DoUpdate moves from one to the next, and Complete stops all
    /// download work.
    /// </summary>
    private enum ECheckState
    {
        CachingVersionInfo,
        CachingManifest,
        CachingAssets,
        Complete,
    }

    /// <summary>
    /// One bundle download: where to fetch it, which cache key to use (the hash when set, otherwise
    /// a version number), the live request, and how many times it has been started.
    /// </summary>
    private class CacheUnit
    {
        public EResourcesProject project;
        public string assetName;
        public string bundleName;
        public string url;
        public Hash128 hash128;
        public uint versionCode;
        public UnityWebRequest webRequest;
        /// <summary>
        /// Incremented by each DoCahe call that creates a request, and compared against
        /// _retry_max_count in DoUpdate.
        /// </summary>
        public int cacheCount;
        /// <summary>
        /// Filled lazily by HasBundle from the finished request and kept until Dispose.
        /// </summary>
        private AssetBundle _bundle;

        public CacheUnit(EResourcesProject prj, string assetName, string bundleName, string url, Hash128 hash128 = default(Hash128), uint versionCode = 0)
        {
            this.project = prj;
            this.assetName = assetName;
            this.bundleName = bundleName;
            this.url = url;
            this.hash128 = hash128;
            this.versionCode = versionCode;
        }

        /// <summary>
        /// Starts a request only when none is live, so calling it again during a download does
        /// nothing. A non-default hash128 selects the hash-keyed cache lookup; otherwise
        /// versionCode is the key. Dispose clears webRequest, which lets a re-queued unit start a
        /// fresh attempt here.
        /// </summary>
        public void DoCahe()
        {
            if (webRequest == null)
            {
                this.cacheCount++;
                if (hash128 != default(Hash128))
                {
                    Debug.Log("缓存资源 " + this.url + " hash128 " + this.hash128);
                    this.webRequest = UnityWebRequest.GetAssetBundle(url, hash128, 0);
                }
                else
                {
                    Debug.Log("缓存资源 " + this.url + " version " + this.versionCode);
                    this.webRequest = UnityWebRequest.GetAssetBundle(url, versionCode, 0);
                }
                this.webRequest.Send();
            }
        }

        public float progress
        {
            get
            {
                if (webRequest != null)
                {
                    return webRequest.downloadProgress;
                }
                return 0;
            }
        }

        /// <summary>
        /// False until a request has been both started and finished.
        /// </summary>
        public bool isDone
        {
            get
            {
                if (webRequest != null)
                {
                    return webRequest.isDone;
                }
                return false;
            }
        }

        /// <summary>
        /// The first call after a successful finish extracts the bundle, and later calls return the
        /// kept reference. A request that ended with an error logs it and yields false, which
        /// DoUpdate treats as a failed attempt.
        /// </summary>
        public bool HasBundle()
        {
            if (_bundle != null)
            {
                return true;
            }
            if (webRequest != null && webRequest.isDone)
            {
                if (string.IsNullOrEmpty(webRequest.error))
                {
                    _bundle = DownloadHandlerAssetBundle.GetContent(webRequest);
                }
                else
                {
                    Debug.LogError("加载资源 url " + url + " error " + webRequest.error);
                }
            }
            return _bundle != null;
        }

        /// <summary>
        /// Returns null when no bundle could be obtained or the bundle has no asset named
        /// assetName.
        /// </summary>
        public T GetAsset<T>() where T : UnityEngine.Object
        {
            if (HasBundle())
            {
                return _bundle.LoadAsset<T>(assetName);
            }
            return null;
        }

        /// <summary>
        /// Unloads the bundle with false, so objects already loaded from it stay alive, and
        /// releases the request, aborting it first when it ended with an error. The unit can then
        /// be started again by DoCahe.
        /// </summary>
        public void Dispose()
        {
            if (_bundle != null)
            {
                _bundle.Unload(false);
            }
            _bundle = null;
            if (webRequest != null)
            {
                if (string.IsNullOrEmpty(webRequest.error))
                {
                    webRequest.Dispose();
                }
                else
                {
                    webRequest.Abort();
                    webRequest.Dispose();
                }
            }
            webRequest = null;
        }
    }

    /// <summary>
    /// Units not yet started; DoUpdate takes them from the front.
    /// </summary>
    private List<CacheUnit> _waitingCacheList = new List<CacheUnit>();
    /// <summary>
    /// Units with a live request, kept at or below www_max_num entries.
    /// </summary>
    private List<CacheUnit> _inCachingList = new List<CacheUnit>();

    /// <summary>
    /// First-stage results keyed by project; a null value is stored when the bundle loaded but held
    /// no AssetsVersionInfo.
    /// </summary>
    private Dictionary<EResourcesProject, AssetsVersionInfo> _project2VersionInfoDict = new Dictionary<EResourcesProject, AssetsVersionInfo>();
    /// <summary>
    /// Second-stage results; CacheAssets logs and skips projects whose stored value is null.
    /// </summary>
    private Dictionary<EResourcesProject, AssetBundleManifest> _project2MainfestDict = new Dictionary<EResourcesProject, AssetBundleManifest>();

    /// <summary>
    /// Static, so the counters chosen by CacheVersionInfo and CacheManifest are shared by every
    /// subclass instance; the manifest code is the value saved after a full cache.
    /// </summary>
    protected static uint _pre_version_info_version_code;
    protected static uint _pre_manifest_version_code;

    private string _currentCheckStateDes = "开始验证资源信息……";

    /// <summary>
    /// Cleared when a unit runs out of retries or a project's version info is newer than the
    /// installed game; decides whether the manifest version code is saved.
    /// </summary>
    protected bool _isFullAsset = true;

    /// <summary>
    /// Set by CacheAssets when at least one listed bundle is missing from the cache.
    /// </summary>
    protected bool _hasNewAssetCache = false;

    public string currentCheckStateDes
    {
        get
        {
            return this._currentCheckStateDes;
        }
    }

    /// <summary>
    /// The fixed base of finished stages plus the current stage's share: 0.1 for each of the first
    /// two stages, 0.8 for the bundles. Example: base 0.2, total 10, loaded 5 and in-flight
    /// progress summing 0.5 gives 0.2 + 0.8 * 5.5 / 10 = 0.64. A total of zero returns the base
    /// alone and avoids dividing by zero.
    /// </summary>
    public float progress
    {
        get
        {
            if (_currentCheckTotalProgress != 0)
            {
                switch (_checkState)
                {
                    case ECheckState.CachingVersionInfo:
                    case ECheckState.CachingManifest:
                        {
                            return this._fixedProgress + 0.1f * (_currentCheckLoadedProgress + _currentCheckInLoadingProgress) / _currentCheckTotalProgress;
                        }
                    case ECheckState.CachingAssets:
                        {
                            return this._fixedProgress + 0.8f * (_currentCheckLoadedProgress + _currentCheckInLoadingProgress) / _currentCheckTotalProgress;
                        }
                }
            }
            return this._fixedProgress;
        }
    }
    private WTimer _reCacheTimer;
    private ECheckState _checkState;
    private float _fixedProgress;
    /// <summary>
    /// Units in the current stage, raised by one on each re-queue so repeated attempts are counted
    /// too.
    /// </summary>
    private float _currentCheckTotalProgress;
    private float _currentCheckLoadedProgress;
    /// <summary>
    /// Sum of downloadProgress over the units still downloading, recomputed each update.
    /// </summary>
    private float _currentCheckInLoadingProgress;

    /// <summary>
    /// Prefix for every bundle path; empty here, with subclasses supplying the real root.
    /// </summary>
    protected virtual string _assets_root
    {
        get
        {
            return string.Empty;
        }
    }

    protected virtual bool _force_full_asset
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Number of DoCahe attempts a unit gets before DoUpdate drops it.
    /// </summary>
    protected virtual int _retry_max_count
    {
        get
        {
            return 3;
        }
    }

    private WFirstLoadingPanel _currentLoadingPanel;

    public WAssetsCacheState(WGameMachine machine) : base(machine)
    {

    }

    /// <summary>
    /// Resets the result flags and the first loading panel's progress, then queues the version-info
    /// downloads; the downloads themselves run in DoUpdate.
    /// </summary>
    public override bool Enter(WState preState, StateArgs stateArgs)
    {
        if (base.Enter(preState, stateArgs))
        {
            this._fixedProgress = 0;
            this._isFullAsset = true;
            this._hasNewAssetCache = false;
            this._currentLoadingPanel = WEntry.instance.GetManager<WUIManager>().GetPanel<WFirstLoadingPanel>();
            this._currentLoadingPanel.ResetProgress();
            this.CacheVersionInfo();
            return true;
        }
        return false;
    }

    private AssetsVersionInfo _tempVersionInfo;
    private AssetBundleManifest _tempMainfest;
    private CacheUnit _tempCacheUnit;
    public override void DoUpdate()
    {
        base.DoUpdate();
        if (this._checkState != ECheckState.Complete)
        {
            // Moves units from the front of the waiting list into flight until the concurrency
            // limit is reached. A unit already started _retry_max_count times is removed instead,
            // which marks the asset set incomplete.
            while (this._waitingCacheList.Count != 0 && this._inCachingList.Count < WEntry.instance.config.www_max_num)
            {
                this._tempCacheUnit = this._waitingCacheList[0];
                if (this._tempCacheUnit.cacheCount < _retry_max_count)
                {
                    this._tempCacheUnit.DoCahe();
                    this._inCachingList.Add(this._tempCacheUnit);
                }
                else
                {
                    this._isFullAsset = false;
                    Debug.LogWarning(this._tempCacheUnit.url + " 一直缓存失败,放弃……");
                }
                this._waitingCacheList.RemoveAt(0);
            }
            this._currentCheckInLoadingProgress = 0;
            // Removing a finished unit shifts the list, so i and c both step back to visit the
            // next unit at the same index.
            for (int i = 0, c = this._inCachingList.Count; i < c; i++)
            {
                this._tempCacheUnit = _inCachingList[i];
                if (this._tempCacheUnit.isDone)
                {
                    // A loaded bundle stores the stage's result; in the asset stage the download
                    // only has to fill the cache, so nothing is kept.
                    if (this._tempCacheUnit.HasBundle())
                    {
                        switch (this._checkState)
                        {
                            case ECheckState.CachingVersionInfo:
                                this._tempVersionInfo = this._tempCacheUnit.GetAsset<AssetsVersionInfo>();
                                if (this._tempVersionInfo == null)
                                {
                                    Debug.LogError(this._tempCacheUnit.project + " 的VersionInfo bundle 加载不到 VersionInfo……");
                                }
                                else
                                {
                                    Debug.Log(this._tempCacheUnit.project + " 的VersionInfo version code " + this._tempVersionInfo.supportMinVersionCode);
                                }
                                this._project2VersionInfoDict.Add(this._tempCacheUnit.project, this._tempVersionInfo);
                                break;
                            case ECheckState.CachingManifest:
                                this._tempMainfest = this._tempCacheUnit.GetAsset<AssetBundleManifest>();
                                if (this._tempMainfest == null)
                                {
                                    Debug.LogError(this._tempCacheUnit.project + " 加载不到 AssetBundleManifest……");
                                }
                                this._project2MainfestDict.Add(this._tempCacheUnit.project, this._tempMainfest);
                                break;
                            case ECheckState.CachingAssets:
                                break;
                        }
                    }
                    else
                    {
                        Debug.LogError("重新加载 " + this._tempCacheUnit.bundleName);
                        // A failed download goes to the end of the waiting list; Dispose below
                        // clears its request, so the next DoCahe starts over and counts another
                        // attempt.
                        this._waitingCacheList.Add(this._tempCacheUnit);
                        this._currentCheckTotalProgress++;
                    }
                    this._tempCacheUnit.Dispose();
                    this._inCachingList.RemoveAt(i);
                    i--;
                    c--;
                    // Counted for failures as well, which together with the total increment above
                    // keeps the stage's fraction moving toward 1.
                    this._currentCheckLoadedProgress++;
                }
                else
                {
                    this._currentCheckInLoadingProgress += this._tempCacheUnit.progress;
                }
            }
            // With nothing waiting and nothing in flight, the stage is over: set the base progress
            // it reached and start the next stage.
            if (this._inCachingList.Count == 0 && this._waitingCacheList.Count == 0)
            {
                switch (this._checkState)
                {
                    case ECheckState.CachingVersionInfo:
                        this._fixedProgress = 0.1f;
                        this.CacheManifest();
                        break;
                    case ECheckState.CachingManifest:
                        this._fixedProgress = 0.2f;
                        this.CacheAssets();
                        break;
                    case ECheckState.CachingAssets:
                        this._fixedProgress = 1f;
                        if (_isFullAsset)
                        {
                            // The manifest version code is recorded when the root contains http,
                            // or when no value has been recorded yet.
                            if (this._assets_root.Contains("http") || !PlayerPrefs.HasKey(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()))
                            {
                                PlayerPrefs.SetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString(), (int)_pre_manifest_version_code);
                                PlayerPrefs.Save();
                                Debug.Log(this.GetType() + "> " + "保存游戏使用的 Manifest version code " + (int)_pre_manifest_version_code);
                            }
                        }
                        else
                        {
                            Debug.LogWarning(this._assets_root + " 没有缓存到完整的可用资源系统……");
                        }
                        this._checkState = ECheckState.Complete;
                        break;
                }
            }
        }
        else
        {
            // After every stage has run, the state completes only once the first loading panel
            // reports its display done.
            if (this._currentLoadingPanel.isComplete)
            {
                this._statePhase = EStatePhase.Complete;
            }
        }
    }

    /// <summary>
    /// Refused while any stage is still downloading.
    /// </summary>
    public override bool Leave(WState nextState)
    {
        if (this._checkState != ECheckState.Complete)
        {
            return false;
        }
        return base.Leave(nextState);
    }

    /// <summary>
    /// Increments the persisted version-info counter and uses it as the cache version of every
    /// version-info bundle. The number differs from the ones used by earlier runs that kept this
    /// PlayerPrefs value, so the bundles are fetched again on each Enter. The asset name is the
    /// path with .bundle removed and the extension stripped: a path ending version.asset.bundle
    /// gives version.
    /// </summary>
    private void CacheVersionInfo()
    {
        _pre_version_info_version_code = (uint)PlayerPrefs.GetInt(WPlayerPrefsKey.Pre_version_info_version_code.ToString(), 0);
        _pre_version_info_version_code++;
        PlayerPrefs.SetInt(WPlayerPrefsKey.Pre_version_info_version_code.ToString(), (int)_pre_version_info_version_code);
        _currentCheckStateDes = "Cache VersionInfo……";
        _currentCheckTotalProgress = 0;
        _currentCheckLoadedProgress = 0;
        _currentCheckInLoadingProgress = 0;
        CacheUnit cu;
        foreach (var item in WMainfestPool.project2versionInfoPath)
        {
            cu = new CacheUnit(item.Key,
                Path.GetFileNameWithoutExtension(item.Value.Replace(".bundle", string.Empty)),
                "assets/version.asset.bundle",
                _assets_root + item.Value, versionCode: _pre_version_info_version_code);
            _waitingCacheList.Add(cu);
        }
        _currentCheckTotalProgress = _waitingCacheList.Count;
        _checkState = ECheckState.CachingVersionInfo;
    }

    /// <summary>
    /// Uses the same counter scheme as CacheVersionInfo under its own key. Only projects whose
    /// version info is not greater than the installed game's version get a manifest download; newer
    /// ones mark the set incomplete, and projects without version info are logged and skipped.
    /// </summary>
    private void CacheManifest()
    {
        _pre_manifest_version_code = (uint)PlayerPrefs.GetInt(WPlayerPrefsKey.Pre_manifest_version_code.ToString(), 0);
        _pre_manifest_version_code++;
        PlayerPrefs.SetInt(WPlayerPrefsKey.Pre_manifest_version_code.ToString(), (int)_pre_manifest_version_code);
        _currentCheckStateDes = "正在读取Mainfest……";
        _currentCheckTotalProgress = 0;
        _currentCheckLoadedProgress = 0;
        _currentCheckInLoadingProgress = 0;
        CacheUnit cu;
        foreach (var item in WMainfestPool.project2manifestPath)
        {
            if (this._project2VersionInfoDict.ContainsKey(item.Key))
            {
                if (this._project2VersionInfoDict[item.Key] > WEntry.instance.gameVersionInfo)
                {
                    this._isFullAsset = false;
                    Debug.LogError("资源 " + item.Key.ToString() + " 工程的资源版本大于当前安装包版本,无法使用!");
                }
                else
                {
                    cu = new CacheUnit(item.Key,
                    "AssetBundleManifest",
                    WTools.GetAssetPathPrefix(item.Key),
                    _assets_root + item.Value, versionCode: _pre_manifest_version_code);
                    _waitingCacheList.Add(cu);
                }
            }
            else
            {
                Debug.LogError("缺少 " + item.Key.ToString() + " 工程的VersionInfo……");
            }
        }
        _currentCheckTotalProgress = _waitingCacheList.Count;
        _checkState = ECheckState.CachingManifest;
    }

    /// <summary>
    /// Queues each bundle listed by the loaded manifests that Unity's cache lacks at the manifest's
    /// hash; a bundle already cached at that hash needs no download. URLs containing http are
    /// escaped first, and the escaped form is also what the cache check uses.
    /// </summary>
    private void CacheAssets()
    {
        _currentCheckStateDes = "正在缓存资源……";
        _currentCheckTotalProgress = 0;
        _currentCheckLoadedProgress = 0;
        _currentCheckInLoadingProgress = 0;
        CacheUnit cu;
        Hash128 hash;
        string nUrl;
        string[] abList;
        foreach (var item in this._project2MainfestDict)
        {
            if (item.Value != null)
            {
                abList = item.Value.GetAllAssetBundles();
                foreach (var value in abList)
                {
                    hash = item.Value.GetAssetBundleHash(value);
                    nUrl = this._assets_root + WTools.GetAssetPathPrefix(item.Key) + "/" + value;
                    if (nUrl.Contains("http"))
                    {
                        nUrl = Uri.EscapeUriString(nUrl);
                    }
                    if (!Caching.IsVersionCached(nUrl, hash))
                    {
                        this._hasNewAssetCache = true;
                        Debug.Log("需要缓存资源,url " + nUrl + " hash128 " + hash);
                        // Example: a bundle path ui/main.prefab.bundle gives the asset name main.
                        cu = new CacheUnit(item.Key, Path.GetFileNameWithoutExtension(value.Replace(".bundle", string.Empty)), value,
                            nUrl, hash);
                        this._waitingCacheList.Add(cu);
                    }
                }
            }
            else
            {
                Debug.LogError("缺少 " + item.Key.ToString() + " 工程的AssetBundleManifest……");
            }
        }
        _currentCheckTotalProgress = _waitingCacheList.Count;
        _checkState = ECheckState.CachingAssets;
    }
}
