/*
 * Keeps many GameObject instances per asset path on top of the assets held in _path2Asset. Each
 * path has an idle list of spare instances parked under _instanceRoot and a using list of
 * instances handed out. Preload and OnAssetLoadBack fill the idle list up to a pending count
 * capped at 1000. GetObjectSync and DoUpdate hand out idle instances first and instantiate
 * otherwise, and RetrieveObject returns or destroys them. UnLoadAsset and DoClean destroy
 * instances before passing on to the base pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 多实例内存池
/// </summary>
public abstract class WMultInstancePool : WNoneInstancePool
{
    /// <summary>
    /// 实例化对象根节点
    /// </summary>
    protected GameObject _instanceRoot = null;

    /// <summary>
    /// 路径到空闲GameObject列表的映射关系
    /// </summary>
    private Dictionary<string, List<GameObject>> _path2IdleGameObjectListDict = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// 路径到正在使用GameObject列表的映射关系
    /// </summary>
    private Dictionary<string, List<GameObject>> _path2UsingGameObjectListDict = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// 预加载GameObject的个数负责
    /// </summary>
    protected Dictionary<string, uint> _path2PreLoadCountDict = new Dictionary<string, uint>();

    /// <summary>
    /// 构造
    /// </summary>
    /// <param name="pollName"></param>
    public WMultInstancePool(string pollName)
        : base(pollName)
    {
        //创建实例化对象的跟节点
        _instanceRoot = new GameObject("Instances");
        // The base constructor deactivates the group root, so instances parked under this child
        // are inactive in the hierarchy.
        _instanceRoot.transform.SetParent(_groupRoot.transform);

        // Gives the instance root the same layer as the group root.
        WTools.SetLayer(_instanceRoot, _groupRoot.layer, true);
    }

    /// <summary>
    /// 帧函数
    /// </summary>
    public override void DoUpdate()
    {
        //这里单独遍历是为了在回调中可以再次调用Preload、GetObject，而不报错(减少不必要的堆内存垃圾)
        List<string> shortPathList = WTools.ToDynList<string>(_path2PreLoadCallBack.Keys);
        foreach (string shortPath in shortPathList)
        {
            // A path is ready once it has a _path2Asset entry, even a null one; the empty path
            // that Preload uses for null or empty input is treated as ready, so its callbacks
            // still fire.
            if (_path2Asset.ContainsKey(shortPath) || shortPath == string.Empty)
            {
                for (int i = 0; i < _path2PreLoadCallBack[shortPath].Count; i++)
                {
                    // The callback and argument lists are parallel by index; null callbacks are
                    // skipped, but their argument slot is still consumed.
                    if (_path2PreLoadCallBack[shortPath][i] != null)
                    {
                        _path2PreLoadCallBack[shortPath][i](shortPath, _path2PreLoadCallBackArgs[shortPath][i]);
                    }
                }

                // Both entries are removed together to keep the two dictionaries aligned; the
                // callbacks for this path run only once.
                _path2PreLoadCallBack.Remove(shortPath);
                _path2PreLoadCallBackArgs.Remove(shortPath);
            }
        }

        shortPathList = WTools.ToDynList<string>(_path2GetObjectCallBack.Keys);
        // These temporaries are declared once and reused for every request in the loop.
        UnityEngine.Object asset = null;
        Action<string, UnityEngine.Object, object[]> getObjectCallBack = null;
        GameObject obj = null;
        object[] args = null;
        foreach (string shortPath in shortPathList)
        {
            // Requests for paths with no _path2Asset entry stay queued and are retried next frame.
            if (_path2Asset.TryGetValue(shortPath, out asset))
            {
                for (int i = 0; i < _path2GetObjectCallBack[shortPath].Count; i++)
                {
                    getObjectCallBack = _path2GetObjectCallBack[shortPath][i];
                    args = _path2GetObjectCallBackParams[shortPath][i];

                    if (_path2IdleGameObjectListDict.ContainsKey(shortPath) && _path2IdleGameObjectListDict[shortPath].Count > 0)
                    {
                        // An idle entry that has already been destroyed is dropped without being
                        // handed out, and a fresh instance is made below.
                        if (_path2IdleGameObjectListDict[shortPath][0] != null)
                        {
                            obj = _path2IdleGameObjectListDict[shortPath][0];
                            // Detaching from the inactive group root puts the instance at the
                            // scene root.
                            obj.transform.SetParent(null);
                        }

                        _path2IdleGameObjectListDict[shortPath].RemoveAt(0);
                    }
                    // With no usable idle instance and a null asset, obj stays null and the
                    // callback receives null.
                    if (obj == null && asset != null)
                    {
                        obj = GameObject.Instantiate(asset) as GameObject;
                    }
                    if (obj != null)
                    {
                        // GetObjectNoSync creates this using list before it forwards the request.
                        _path2UsingGameObjectListDict[shortPath].Add(obj);
                    }

                    getObjectCallBack(shortPath, obj, args);
                    // obj lives outside the loop, so it must be reset or the next request would
                    // get the same instance.
                    obj = null;
                }

                _path2GetObjectCallBack.Remove(shortPath);
                _path2GetObjectCallBackParams.Remove(shortPath);
            }
        }
    }

    /// <summary>
    /// 预加载对象
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public override void Preload(string shortPath, uint count = 1, Action<string, object[]> callBack = null, params object[] args)
    {
        // A null path becomes the empty string, because a null dictionary key would throw.
        if (string.IsNullOrEmpty(shortPath))
        {
            shortPath = string.Empty;
        }

        if (!_path2PreLoadCountDict.ContainsKey(shortPath))
        {
            _path2PreLoadCountDict.Add(shortPath, 0);
        }

        // The pending target keeps the larger of the existing and requested counts, then is
        // capped: pending 3 and count 5 give 5, and count 2000 gives 1000.
        _path2PreLoadCountDict[shortPath] = (uint)Mathf.Max((int)_path2PreLoadCountDict[shortPath], (int)count);
        _path2PreLoadCountDict[shortPath] = Math.Min(1000u, _path2PreLoadCountDict[shortPath]);

        if (!_path2IdleGameObjectListDict.ContainsKey(shortPath))
        {
            _path2IdleGameObjectListDict.Add(shortPath, new List<GameObject>());
        }

        if (!_path2UsingGameObjectListDict.ContainsKey(shortPath))
        {
            _path2UsingGameObjectListDict.Add(shortPath, new List<GameObject>());
        }

        // If the asset is already loaded as a GameObject, the idle list is topped up at once
        // instead of waiting for OnAssetLoadBack.
        if (_path2Asset.ContainsKey(shortPath) && _path2Asset[shortPath] is GameObject)
        {
            GameObject template = _path2Asset[shortPath] as GameObject;
            int currIdleCount = _path2IdleGameObjectListDict[shortPath].Count;
            // Only the shortfall is created: a target of 5 with 2 idle instances creates 3.
            int desc = (int)_path2PreLoadCountDict[shortPath] - currIdleCount;
            if (desc > 0)
            {
                GameObject obj = null;
                for (; desc > 0; desc--)
                {
                    obj = GameObject.Instantiate<GameObject>(template);
                    obj.transform.SetParent(_instanceRoot.transform);
                    _path2IdleGameObjectListDict[shortPath].Add(obj);
                }
                // Clearing the pending count means a later OnAssetLoadBack for this path adds no
                // further instances; if no shortfall existed, the entry stays.
                _path2PreLoadCountDict.Remove(shortPath);
            }
        }

        // The base call receives the caller's original count, not the capped target.
        base.Preload(shortPath, count, callBack, args);
    }

    /// <summary>
    /// 同步获得对象，资源未加载时返回null
    /// </summary>
    public override T GetObjectSync<T>(string shortPath)
    {
        UnityEngine.Object asset = null;
        // Returns null if the asset is missing or null; in that case nothing is created or queued.
        if (!_path2Asset.TryGetValue(shortPath, out asset) || asset == null)
        {
            return null;
        }

        GameObject obj = null;
        if (_path2IdleGameObjectListDict.ContainsKey(shortPath) && _path2IdleGameObjectListDict[shortPath].Count > 0)
        {
            // Idle instances are taken oldest first, from index 0.
            obj = _path2IdleGameObjectListDict[shortPath][0];
            _path2IdleGameObjectListDict[shortPath].RemoveAt(0);
        }
        if (obj != null)
        {
            // An idle instance leaves the inactive group root; if the idle entry was null or
            // destroyed, a fresh instance is made instead.
            obj.transform.SetParent(null);
        }
        else
        {
            obj = GameObject.Instantiate(asset) as GameObject;
        }
        // The using list must already exist for this path; Preload and GetObjectNoSync create it.
        _path2UsingGameObjectListDict[shortPath].Add(obj);
        // The instance is tracked as in use even when the as-cast to T yields null.
        return obj as T;
    }

    /// <summary>
    /// 获得对象
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public override void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {
        // Both lists are created up front so that DoUpdate can record the instance and
        // RetrieveObject can later park it.
        if (!_path2IdleGameObjectListDict.ContainsKey(shortPath))
        {
            _path2IdleGameObjectListDict.Add(shortPath, new List<GameObject>());
        }

        if (!_path2UsingGameObjectListDict.ContainsKey(shortPath))
        {
            _path2UsingGameObjectListDict.Add(shortPath, new List<GameObject>());
        }

        base.GetObjectNoSync(shortPath, callBack, callBackArgs);
    }

    /// <summary>
    /// 回收实例
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="retrieveType"></param>
    public override void RetrieveObject(UnityEngine.Object obj, ERetrieveType retrieveType = ERetrieveType.ToPool)
    {
        // Anything that is not a GameObject goes straight to the base pool.
        GameObject instance = obj as GameObject;

        if (instance != null)
        {
            // Finds the owning path by a linear search through every using list.
            string[] keys = new string[_path2UsingGameObjectListDict.Keys.Count];
            _path2UsingGameObjectListDict.Keys.CopyTo(keys, 0);
            List<GameObject> gameObjectList = null;
            foreach (string path in keys)
            {
                gameObjectList = _path2UsingGameObjectListDict[path];
                for (int i = 0, imax = gameObjectList.Count; i < imax; i++)
                {
                    if (gameObjectList[i] == instance)
                    {
                        _path2UsingGameObjectListDict[path].Remove(instance);
                        if (retrieveType == ERetrieveType.ToDestroy)
                        {
                            // ToDestroy removes the instance from tracking and destroys it instead
                            // of keeping it.
                            GameObject.Destroy(instance);
                        }
                        else
                        {
                            // Reparenting under the instance root deactivates it in the hierarchy
                            // before it rejoins the idle list.
                            instance.transform.SetParent(_instanceRoot.transform);
                            _path2IdleGameObjectListDict[path].Add(instance);
                        }
                        // A matched instance returns here, so the base pool never sees it.
                        return;
                    }
                }
            }

            // A GameObject not found in any using list is logged and then passed on to the base
            // pool.
            Debug.LogError(this.GetType() + " 回收资源失败~");
        }

        base.RetrieveObject(obj, retrieveType);
    }

    /// <summary>
    /// 自己定义的释放的外部调用接口
    /// </summary>
    /// <param name="path">资源的短路径</param>
    public override void UnLoadAsset(string shortPath)
    {
        // Null or empty paths are ignored, so instances stored under the empty key are not removed
        // here.
        if (string.IsNullOrEmpty(shortPath))
        {
            return;
        }

        if (_path2PreLoadCountDict.ContainsKey(shortPath))
        {
            _path2PreLoadCountDict.Remove(shortPath);
        }

        if (_path2IdleGameObjectListDict.ContainsKey(shortPath))
        {
            foreach (var item in _path2IdleGameObjectListDict[shortPath])
            {
                GameObject.Destroy(item);
            }
            _path2IdleGameObjectListDict[shortPath].Clear();
            _path2IdleGameObjectListDict.Remove(shortPath);
        }

        if (_path2UsingGameObjectListDict.ContainsKey(shortPath))
        {
            // Iterates a copy because RetrieveObject removes each item from this same list.
            foreach (var item in new List<GameObject>(_path2UsingGameObjectListDict[shortPath]))
            {
                RetrieveObject(item, ERetrieveType.ToDestroy);
            }

            // By this point RetrieveObject has already removed every tracked instance, and the
            // list itself is dropped.
            _path2UsingGameObjectListDict[shortPath].Clear();
            _path2UsingGameObjectListDict.Remove(shortPath);
        }

        // Per-path instance state is cleared before the base pool unloads the asset.
        base.UnLoadAsset(shortPath);
    }

    /// <summary>
    /// 清除内存
    /// </summary>
    public override void DoClean()
    {
        //清除预加载数量
        _path2PreLoadCountDict.Clear();

        //清除所有空闲的GameObject（正在使用的不能清除）
        List<string> idlePathList = WTools.ToDynList<string>(_path2IdleGameObjectListDict.Keys);
        List<GameObject> idleGameObjList = null;
        for (int i = 0, imax = idlePathList.Count; i < imax; i++)
        {
            // Ignored paths keep both their idle and their using instances.
            if (_ignorePathListWhenClean.Contains(idlePathList[i]))
            {
                continue;
            }

            if (_path2IdleGameObjectListDict.TryGetValue(idlePathList[i], out idleGameObjList))
            {
                for (int j = 0, jmax = idleGameObjList.Count; j < jmax; j++)
                {
                    GameObject.Destroy(idleGameObjList[j]);
                }
                // Removing the entry also drops the idle list, so a later GetObjectSync or
                // DoUpdate for this path finds no idle instances and instantiates new ones.
                _path2IdleGameObjectListDict.Remove(idlePathList[i]);
            }
        }

        //清除所有正在使用的GameObject（一般不用）
        List<string> usePathList = WTools.ToDynList<string>(_path2UsingGameObjectListDict.Keys);
        List<GameObject> usingGameObjList = null;
        for (int i = 0, imax = usePathList.Count; i < imax; i++)
        {
            if (_ignorePathListWhenClean.Contains(usePathList[i]))
            {
                continue;
            }

            if (_path2UsingGameObjectListDict.TryGetValue(usePathList[i], out usingGameObjList))
            {
                for (int j = 0, jmax = usingGameObjList.Count; j < jmax; j++)
                {
                    GameObject.DestroyObject(usingGameObjList[j]);
                }
                // Handed-out instances for this path are destroyed and no longer tracked, so
                // RetrieveObject will no longer find them.
                _path2UsingGameObjectListDict.Remove(usePathList[i]);
            }
        }

        // Instance state is cleared before the base pool cleans its own data.
        base.DoClean();
    }

    /// <summary>
    /// 资源加载完成
    /// </summary>
    protected override void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {
        // The base handler runs first; the check below then requires the path to be present in
        // _path2Asset.
        base.OnAssetLoadBack(shortPath, asset);

        if (_path2Asset.ContainsKey(shortPath))
        {
            //异步加载回来之前因为状态转变造成的资源清除这里就不处理了
            if (asset is GameObject)
            {
                // A pending count left by Preload before the asset arrived is turned into that
                // many idle instances, without subtracting any already idle: a count of 3 adds 3.
                if (_path2PreLoadCountDict.ContainsKey(shortPath))
                {
                    uint inPreCount = _path2PreLoadCountDict[shortPath];
                    for (int i = 0; i < inPreCount; i++)
                    {
                        GameObject obj = GameObject.Instantiate(asset) as GameObject;
                        obj.transform.SetParent(_instanceRoot.transform);
                        // The idle list was created by the Preload call that set the pending
                        // count.
                        _path2IdleGameObjectListDict[shortPath].Add(obj);
                    }
                    _path2PreLoadCountDict.Remove(shortPath);
                }
            }
            else if (asset != null)
            {
                // A loaded asset that is not a GameObject cannot be instantiated by this pool, so
                // it is only logged.
                Debug.LogError("非GameObject类型用了多实例内存池!");
            }
        }
    }
}
