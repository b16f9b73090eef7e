/*
 * Holds start-up settings: CDN address, asset update mode, download concurrency, log and GUI
 * flags, time scale, cache flag and the current language. The constructor builds a lower-case name
 * table for every SystemLanguage, points the local config path at streaming assets, increments a
 * launch counter kept in PlayerPrefs and restores a saved language choice. AttachConfigs parses
 * "key=value" text and passes each pair to OnGetOneConfig, which updates the fields. The asset and
 * config paths are built lazily from cdn_url and cached, and a CDN entry resets that cache.
 * ChangeLanguage saves a new language and notifies listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WConfig
{
    public string cdn_url = string.Empty;

    /// <summary>
    /// Only a local config file can replace this; an UPDATE_MODE entry read from the remote config
    /// is ignored.
    /// </summary>
    public EAssetsUpdateMode assets_update_mode = EAssetsUpdateMode.Wifi;

    /// <summary>
    /// Default is 20, and a configured value is clamped to the range 10 to 100.
    /// </summary>
    public int www_max_num = 20;
    public bool show_log = true;
    public bool show_gui;
    
    public float time_scale = 1.0f; 

    /// <summary>
    /// Starts as the device language; the constructor replaces it if a language was saved earlier.
    /// </summary>
    public SystemLanguage currentLanguage = Application.systemLanguage;

    /// <summary>
    /// Maps each SystemLanguage to its lower-case name, for example Chinese to "chinese", so
    /// FORCE_LANGUAGE values can be matched case-insensitively.
    /// </summary>
    private Dictionary<SystemLanguage, string> systemLanguage2StringDict = new Dictionary<SystemLanguage, string>();

    string _pack_asset_root_path;

    string _server_asset_root_path;

    string _local_config_file_path;

    string _server_config_file_path;

    /// <summary>
    /// A line with more than one "=" splits into more than two parts and is rejected as invalid.
    /// </summary>
    string separator = "=";

    public int run_times;

    public bool clean_cache;

    public WConfig()
    {
        //因为这个字典不能写死,太坑了,必须支持热更新和动态增加语言
        Array array = Enum.GetValues(typeof(SystemLanguage));

        foreach (System.Object obj in array)
        {
            // Enum.GetValues repeats any members that share a numeric value, and this check keeps
            // Add from throwing on such a repeat.
            if (!systemLanguage2StringDict.ContainsKey((SystemLanguage)obj))
            {
                systemLanguage2StringDict.Add((SystemLanguage)obj, ((SystemLanguage)obj).ToString().ToLower());
            }
        }

        //本机配置文件路径
        this._local_config_file_path = Application.streamingAssetsPath + "/config.ini";

        Debug.Log("本机配置文件地址:" + _local_config_file_path);

        //记录玩家启动次数
        run_times = PlayerPrefs.GetInt(WPlayerPrefsKey.StartUpTimes.ToString(), run_times);

        // On the first launch the stored key is missing, so the field default 0 is read, becomes 1
        // and is written back.
        run_times++;

        Debug.Log("游戏启动次数:" + run_times);

        PlayerPrefs.SetInt(WPlayerPrefsKey.StartUpTimes.ToString(), run_times);

        // The key exists only after ChangeLanguage has stored a choice, so the Chinese fallback is
        // reached only if the stored value cannot be read.
        if (PlayerPrefs.HasKey(WPlayerPrefsKey.Pre_language.ToString()))
        {
            this.currentLanguage = (SystemLanguage)PlayerPrefs.GetInt(WPlayerPrefsKey.Pre_language.ToString(),(int)SystemLanguage.Chinese);
        }
    }

    /// <summary>
    /// 安装包资源目录
    /// </summary>
    public string pack_asset_root_path
    {
        get
        {
            // Built once and cached, as streamingAssetsPath plus "/android/".
            if (string.IsNullOrEmpty(_pack_asset_root_path))
            {
                _pack_asset_root_path = Application.streamingAssetsPath;

                _pack_asset_root_path += "/android/";

                Debug.Log("安装包自带资源目录:" + _pack_asset_root_path);
            }
            return _pack_asset_root_path;
        }
    }

    /// <summary>
    /// 服务器资源目录
    /// </summary>
    public string server_asset_root_path
    {
        get
        {
            // The cache is emptied when a CDN entry is applied, so the path is rebuilt from the
            // new cdn_url.
            if (string.IsNullOrEmpty(_server_asset_root_path))
            {
                // Adds a slash only when one is missing: "cdn" and "cdn/" both give
                // "cdn/android/", and an empty cdn_url gives "/android/".
                if (this.cdn_url.EndsWith("/"))
                {
                    this._server_asset_root_path = this.cdn_url;
                }
                else
                {
                    this._server_asset_root_path = this.cdn_url + "/";
                }

                this._server_asset_root_path += "android/";

                Debug.Log("CDN资源目录:" + _server_asset_root_path);
            }
            return _server_asset_root_path;
        }
    }

    /// <summary>
    /// 本地 ini配置文件路径
    /// </summary>
    public string local_config_file_path
    {
        get
        {
            return this._local_config_file_path;
        }
    }

    /// <summary>
    /// 服务器配置文件路径
    /// </summary>
    public string server_config_file_path
    {
        get
        {
            // Cached like the asset root; for example, a root of "cdn/android/" gives
            // "cdn/android/config.ini".
            if (string.IsNullOrEmpty(_server_config_file_path))
            {
                if (!string.IsNullOrEmpty(this.server_asset_root_path))
                {
                    this._server_config_file_path = this.server_asset_root_path + "config.ini";

                    Debug.Log("服务器配置文件地址:" + this._server_config_file_path);
                }
            }
            return _server_config_file_path;
        }
    }

    /// <summary>
    /// 根据配置判断是否能看 远端资源
    /// </summary>
    public bool canGetServerAssets
    {
        get
        {
            // Request always allows remote assets. Auto allows them on any network. Wifi allows
            // them only when the network is reachable over a local area network. Off, or any other
            // mode, gives false.
            return assets_update_mode == EAssetsUpdateMode.Request
                || (Application.internetReachability != NetworkReachability.NotReachable && 
                assets_update_mode == EAssetsUpdateMode.Auto)
                || (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork && 
                assets_update_mode == EAssetsUpdateMode.Wifi);
        }
    }

    //附加 获取的服务器配置
    public void AttachConfigs(string configs,bool fromRemote)
    {
        // Splits only on the platform newline; any carriage return left at the end of a line is
        // removed by the Trim calls below.
        string[] lines = configs.Split(new string[] { Environment.NewLine }, StringSplitOptions.None);

        string[] item = null;

        foreach (string line in lines)
        {
            // Only lines whose first characters are "//" are skipped; an indented comment is
            // parsed and rejected. An empty line yields one part and is logged as invalid.
            if (!line.StartsWith("//"))
            {
                item = line.Trim().Split(new string[] { separator }, StringSplitOptions.None);

                // Example: "SHOW_LOG = true" splits into "SHOW_LOG " and " true", which are
                // trimmed to "SHOW_LOG" and "true".
                if (item != null && item.Length == 2)
                {
                    item[0] = item[0].Trim();

                    item[1] = item[1].Trim();

                    try
                    {

                        if (fromRemote)
                        {
                            Debug.Log("读取服务器游戏配置 key: " + item[0] + " value: " + item[1]);
                        }
                        else
                        {
                            Debug.Log("读取本地游戏配置 key: " + item[0] + " value: " + item[1]);
                        }

                        // An empty value, as in "TIME_SCALE=", leaves the current setting
                        // unchanged.
                        if (!string.IsNullOrEmpty(item[1]))
                        {
                            // Errors from a single key, such as a name that is not in EConfigKey,
                            // are logged here and parsing continues with the next line.
                            try
                            {
                                OnGetOneConfig(item[0], item[1], fromRemote);
                            }
                            catch (SystemException ex)
                            {
                                Debug.LogError("配置解析失败:" + ex.Message);
                            }
                        }

                    }
                    catch
                    {
                        Debug.LogWarning("解析配置失败," + line);
                    }
                }
                else
                {
                    Debug.LogWarning("无效配置," + line);
                }
            }
        }
    }

    /// <summary>
    /// 获取到一个KVP配置参数 默认从本地文件加载
    /// </summary>
    /// <param name="key"></param>
    /// <param name="value"></param>
    /// <param name="fromRemote"></param>
    protected virtual void OnGetOneConfig(string key, string value,bool fromRemote = false)
    {
        // Enum.Parse is case-sensitive and throws on unknown names; the caller catches that.
        // EConfigKey members without a case below are ignored.
        switch((EConfigKey)Enum.Parse(typeof(EConfigKey),key))
        {
            case EConfigKey.CDN:

                // Clearing both caches makes the next read of the path properties rebuild them
                // from the new cdn_url.
                this._server_asset_root_path = string.Empty;

                this._server_config_file_path = string.Empty;

                this.cdn_url = value;

                break;
            case EConfigKey.UPDATE_MODE:

                //本地文件写死才会生效
                if (fromRemote)
                {
                    return;
                }

                string tempvalue = value;

                // Matching ignores case, so "wifi" and "WIFI" both select Wifi; an unknown value
                // keeps the previous mode.
                if (tempvalue.ToLower() == EAssetsUpdateMode.Request.ToString().ToLower())
                {
                    this.assets_update_mode = EAssetsUpdateMode.Request;
                }
                else if (tempvalue.ToLower() == EAssetsUpdateMode.Off.ToString().ToLower())
                {
                    this.assets_update_mode = EAssetsUpdateMode.Off;
                }
                else if (tempvalue.ToLower() == EAssetsUpdateMode.Auto.ToString().ToLower())
                {
                    this.assets_update_mode = EAssetsUpdateMode.Auto;
                }
                else if (tempvalue.ToLower() == EAssetsUpdateMode.Wifi.ToString().ToLower())
                {
                    this.assets_update_mode = EAssetsUpdateMode.Wifi;
                }
                else
                {
                    Debug.LogWarning("无效的资源更新模式配置 " + tempvalue);
                }

                break;
            case EConfigKey.WWW_SYNC_NUM:

                // A failed parse writes 0, and the clamp turns that into 10. For example, "5"
                // becomes 10 and "500" becomes 100.
                int.TryParse(value, out www_max_num);

                www_max_num = Mathf.Clamp(www_max_num, 10, 100);

                break;

            case EConfigKey.SHOW_LOG:

                // A failed parse sets the flag to false; "true" in any case is accepted, but "1"
                // is not.
                bool.TryParse(value, out show_log);

                break;

            case EConfigKey.SHOW_GUI:

                bool.TryParse(value, out show_gui);

                break;

            case EConfigKey.TIME_SCALE:

                //游戏当前时间缩放值
                if (!float.TryParse(value, out time_scale))
                {
                    // Unparsable text falls back to normal speed. The value is applied to
                    // Time.timeScale at once, and this happens for remote entries too.
                    time_scale = 1.0f;
                }

                //设置当前游戏时间缩放值
                Time.timeScale = time_scale;

                break;

            case EConfigKey.CLEAN_CACHE:

                // As with the other flags, unparsable text gives false.
                bool.TryParse(value, out clean_cache);

                break;

            case EConfigKey.FORCE_LANGUAGE:

                //强制使用指定本地对应的语言,如果设置中已经切换过语言,那么语言设置失效
                if (!PlayerPrefs.HasKey(WPlayerPrefsKey.Pre_language.ToString()))
                {
                    // For example, "English" is lowered to "english" and selects
                    // SystemLanguage.English. An unknown name resets to the device language and
                    // logs an error.
                    if (systemLanguage2StringDict.ContainsValue(value.ToLower()))
                    {
                        //强制语言使用指定程序定义语言
                        string valueLower = value.ToLower();

                        foreach (KeyValuePair<SystemLanguage, string> kv in systemLanguage2StringDict)
                        {
                            if (kv.Value == valueLower)
                            {
                                this.currentLanguage = kv.Key;
                                break;
                            }
                        }
                    }
                    else
                    {
                        this.currentLanguage = Application.systemLanguage;

                        Debug.LogError("配置的语言 " + value + " 无效");
                    }
                }

                break;
        }
    }

    /// <summary>
    /// Raised only when ChangeLanguage actually switches to a different language.
    /// </summary>
    public event Action<SystemLanguage> onLanguageChange;
    /// <summary>
    /// 改变语言包
    /// </summary>
    public void ChangeLanguage(SystemLanguage targetLanguage)
    {
        // Asking for the current language does nothing: no event fires and nothing is saved.
        if (currentLanguage != targetLanguage)
        {
            currentLanguage = targetLanguage;
            //发出事件
            if (this.onLanguageChange != null)
            {
                // Handlers run before the choice is written to PlayerPrefs.
                this.onLanguageChange(currentLanguage);
            }

            //存储语言为本地
            PlayerPrefs.SetInt(WPlayerPrefsKey.Pre_language.ToString(), (int)targetLanguage);
        }
    }
}
