/*
 * A persistent singleton MonoBehaviour runs startup and forwards Unity's per-frame callbacks.
 * Start loads the local config over UnityWebRequest, then the server config when
 * config.canGetServerAssets is set, and only after that does Initialize register managers, build
 * the game machine and open the first loading panel. The panel's open callback starts a chain of
 * states: package asset caching, then CDN caching when server assets are allowed, ending in
 * OnAssetsUpdateComplete. Until Initialize assigns _gameMachine, the update callbacks do nothing;
 * afterwards each one calls the machine first and then every registered manager in registration
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class WEntry : MonoBehaviour {

    /// <summary>
    /// Set by the first Awake to run; any later copy destroys itself, so this keeps pointing at the
    /// first one.
    /// </summary>
    private static WEntry _instance;

    private WGameMachine _gameMachine;
    private WConfig _config;
    private AssetsVersionInfo _gameVersionInfo;

    /// <summary>
    /// Holds one manager per exact type; _typesList keeps the same keys in the order AddManager
    /// received them, and that order drives ticking and lookups.
    /// </summary>
    private Dictionary<Type, WLogicManager> _type2LogicManagerDict = new Dictionary<Type, WLogicManager>();
    private List<Type> _typesList = new List<Type>();

    public static WEntry instance {
        get {
            return _instance;
        }
    }

    public WGameMachine gameMachine {
        get {
            return _gameMachine;
        }
    }

    /// <summary>
    /// CreateConfig may be overridden; if it returns null a default WConfig is used, so this getter
    /// never returns null.
    /// </summary>
    public WConfig config {
        get {
            if (_config == null) {
                _config = CreateConfig();
            }

            if (_config == null) {
                _config = new WConfig();
            }
            return _config;
        }
    }

    public AssetsVersionInfo gameVersionInfo {
        get {
            return _gameVersionInfo;
        }
    }

    protected virtual void Awake() {
        if (_instance == null) {
            // Only the first instance records the running app version here.
            _gameVersionInfo = ScriptableObject.CreateInstance<AssetsVersionInfo>();
            _gameVersionInfo.supportMinVersionCode = Application.version;
            // 赋值标记
            _instance = this;

            DontDestroyOnLoad(this.gameObject);
        } else if (_instance.gameObject == this.gameObject) {
            // 本脚本不允许被实例化多次
            DestroyImmediate(this);
            // A second WEntry on the singleton's own object: only the extra component is removed,
            // so the shared object survives.
            Debug.LogWarning("只允许挂载一个 " + this.GetType());
        } else {
            // 本脚本不允许被实例化多次
            DestroyImmediate(this.gameObject);
            // A second WEntry on any other object: that whole object is destroyed.
            Debug.LogWarning("只允许存在一个 " + this.GetType());
        }
    }

    protected virtual void Start() {
        // The key named after the app version is only checked for presence, so the first launch of
        // each new version clears Unity's cache once; Initialize deletes this key when clean_cache
        // is set, so the next launch clears it again.
        if (!PlayerPrefs.HasKey(Application.version)) {
            PlayerPrefs.SetString(Application.version, "标记这个版本是否运行过");
            Caching.ClearCache();
        }
        // Configs load asynchronously; Initialize runs at the end of this coroutine chain, not
        // here.
        StartCoroutine(LoadLocalConfig());
    }

    protected virtual void Update() {
        // Stays inactive until Initialize has assigned _gameMachine.
        if (_gameMachine != null) {
            _gameMachine.DoUpdate();

            for (int i = 0, max = _typesList.Count; i < max; i++) {
                _type2LogicManagerDict[_typesList[i]].DoUpdate();
            }
        }
    }

    protected virtual void FixedUpdate() {
        if (_gameMachine != null) {
            _gameMachine.DoFixedUpdate();

            for (int i = 0, max = _typesList.Count; i < max; i++) {
                _type2LogicManagerDict[_typesList[i]].DoFixedUpdate();
            }
        }
    }

    protected virtual void LateUpdate() {
        if (_gameMachine != null) {
            _gameMachine.DoLateUpdate();

            for (int i = 0, max = _typesList.Count; i < max; i++) {
                _type2LogicManagerDict[_typesList[i]].DoLateUpdate();
            }
        }
    }

    protected virtual void OnGUI() {
        // Also needs config.show_gui, which can be read before Initialize because the config
        // getter creates the config lazily.
        if (config.show_gui && _gameMachine != null) {
            _gameMachine.DoOnGUI();

            for (int i = 0, max = _typesList.Count; i < max; i++) {
                _type2LogicManagerDict[_typesList[i]].DoOnGUI();
            }
        }
    }

    private IEnumerator LoadLocalConfig() {
        UnityWebRequest www = UnityWebRequest.Get(config.local_config_file_path);

        yield return www.Send();

        // An empty error means the request succeeded; on failure the local text is skipped and
        // startup still goes on.
        if (string.IsNullOrEmpty(www.error)) {
            config.AttachConfigs(www.downloadHandler.text, false);
        } else {
            Debug.LogError("本地配置文件 " + config.local_config_file_path + " 加载失败,error " + www.error);
        }
        www.Dispose();
        www = null;
        // Initialize runs exactly once on either branch: here directly, or at the end of
        // LoadServerConfig.
        if (config.canGetServerAssets) {
            StartCoroutine(LoadServerConfig());
        } else {
            Initialize();
        }
    }

    private IEnumerator LoadServerConfig() {
        UnityWebRequest www = UnityWebRequest.Get(config.server_config_file_path);

        yield return www.Send();

        if (string.IsNullOrEmpty(www.error)) {
            config.AttachConfigs(www.downloadHandler.text, true);
        } else {
            // AttachConfigs is still called on failure, with empty text and the same true flag a
            // successful server load uses.
            config.AttachConfigs(string.Empty, true);
            Debug.LogError("服务器配置文件 " + config.server_config_file_path + " 加载失败,error " + www.error);
        }
        www.Dispose();
        www = null;
        Initialize();
    }

    /// <summary>
    /// Subclasses register managers here through AddManager; Initialize calls it before the manager
    /// initialization loop, so only managers added here get initialized there.
    /// </summary>
    protected virtual void AddAllManager() {

    }

    protected virtual WConfig CreateConfig() {
        return new WConfig();
    }

    protected virtual WGameMachine CreateGameMachine() {
        return new WGameMachine();
    }
    protected virtual void Initialize() {

        // 清理所有缓存
        if (config.clean_cache) {
            // Removes the stored version keys and the Application.version marker, then clears
            // Unity's cache.
            PlayerPrefs.DeleteKey(WPlayerPrefsKey.Pre_version_info_version_code.ToString());
            PlayerPrefs.DeleteKey(WPlayerPrefsKey.Pre_manifest_version_code.ToString());
            PlayerPrefs.DeleteKey(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString());
            PlayerPrefs.DeleteKey(Application.version);
            PlayerPrefs.Save();
            Caching.ClearCache();
        }

        AddAllManager();

        // 初始化各个功能模块
        foreach (WLogicManager m in _type2LogicManagerDict.Values) {
            m.Initialize();
        }

        // Managers are all initialized before the machine exists; once this is assigned, the
        // update callbacks start forwarding.
        _gameMachine = CreateGameMachine();

        _gameMachine.Initialize();

        Debug.Log("系统语言 " + Application.systemLanguage);
        Debug.Log("游戏语言 " + config.currentLanguage);
        // The two language lines above are logged before show_log takes effect.
        Debug.unityLogger.logEnabled = config.show_log;

        // Requires a registered WUIManager (or subclass), otherwise GetManager returns null; asset
        // caching starts only when the panel's open callback fires.
        GetManager<WUIManager>().OpenPanel<WFirstLoadingPanel>(false, (WPanel obj) => {
            _gameMachine.Enter<WPackAssetsCacheState>(new StateArgs(OnPackAssetCachedComplete));
        });
    }

    /// <summary>
    /// Keys are exact types; a duplicate logs an error and the first instance is kept.
    /// </summary>
    protected void AddManager<T>() where T : WLogicManager, new() {
        Type key = typeof(T);
        if (!_type2LogicManagerDict.ContainsKey(key)) {
            _type2LogicManagerDict.Add(key, new T());
            _typesList.Add(key);
        } else {
            Debug.LogError("重复添加" + key + "!");
        }
    }

    /// <summary>
    /// 获取功能类实例
    /// </summary>
    /// <typeparam name="T">功能类类型</typeparam>
    public T GetManager<T>() where T : WLogicManager, new() {
        // Walks in registration order and returns the first manager whose type is T or derives
        // from T; for example, a registered subclass of WUIManager is returned by
        // GetManager<WUIManager>. Returns null when nothing matches.
        Type t = typeof(T);

        for (int i = 0, max = _typesList.Count; i < max; i++) {
            if (t == _typesList[i] || _typesList[i].IsSubclassOf(t)) {
                return _type2LogicManagerDict[_typesList[i]] as T;
            }
        }

        return null;
    }

    public T GetLogic<T>() where T : WLogic, new() {
        T logic = null;

        // The first manager in registration order that returns a non-null logic wins; if no
        // manager has one, the result is null.
        for (int i = 0, max = _typesList.Count; i < max; i++) {
            logic = _type2LogicManagerDict[_typesList[i]].GetLogic<T>();
            if (logic != null) {
                return logic;
            }
        }

        return logic;
    }

    public WLogic GetLogic(Type t) {
        WLogic logic = null;

        for (int i = 0, max = _typesList.Count; i < max; i++) {
            logic = _type2LogicManagerDict[_typesList[i]].GetLogic(t);
            if (logic != null) {
                return logic;
            }
        }

        return logic;
    }

    private void OnPackAssetCachedComplete(bool complete) {
        // A failed cache is logged, but startup still moves on to the CDN stage.
        if (!complete) {
            Debug.LogError("缓存安装包游戏资源失败，无法进行游戏……");
            Console.WriteLine("缓存安装包游戏资源失败，无法进行游戏……");
        }
        // Without server assets the CDN stage is skipped and treated as successful.
        if (config.canGetServerAssets) {
            _gameMachine.Enter<WCDNAssetsCacheState>(new StateArgs(OnCDNAssetCachedComplete));
        } else {
            OnCDNAssetCachedComplete(true);
        }
    }

    private void OnCDNAssetCachedComplete(bool complete) {
        if (!complete) {
            Debug.LogError("缓存和更新CDN资源失败,无法进行游戏……");
            Console.WriteLine("缓存和更新CDN资源失败,无法进行游戏……");
        }

        // Whether a full asset set exists is judged only by the presence of the
        // valid-full-manifest key, not by the complete flag.
        OnAssetsUpdateComplete(PlayerPrefs.HasKey(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
    }

    /// <summary>
    /// Virtual hook at the end of the asset chain; the base version only logs which case applies.
    /// </summary>
    protected virtual void OnAssetsUpdateComplete(bool hasFullAsset) {
        if (!hasFullAsset) {
            Debug.LogError("资源热更新阶段没有保证本地拥有一套完整资源,游戏过程中可能会按需下载游戏资源……");
            Console.WriteLine("资源热更新阶段没有保证本地拥有一套完整资源,游戏过程中可能会按需下载游戏资源……");
        } else {
            Debug.Log("游戏使用的有效资源本本号," + PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
            Console.WriteLine("游戏使用的有效资源本本号," + PlayerPrefs.GetInt(WPlayerPrefsKey.Valid_full_manifest_version_code.ToString()));
        }
    }
}
