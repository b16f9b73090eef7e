using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 用于各种类型的对象池
/// </summary>
public abstract class WBasePool : WLogic
{
    /// <summary>
    /// 根节点
    /// </summary>
    protected GameObject _groupRoot = null;

    /// <summary>
    /// 短路径到资源的映射关系
    /// </summary>
    protected Dictionary<string, UnityEngine.Object> _path2Asset = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// 短路径到预加载完毕回调的映射关系
    /// </summary>
    protected Dictionary<string, List<Action<string, object[]>>> _path2PreLoadCallBack = new Dictionary<string, List<Action<string, object[]>>>();
    /// <summary>
    /// 短路径到预加载完毕回调的参数的映射关系
    /// </summary>
    protected Dictionary<string, List<object[]>> _path2PreLoadCallBackArgs = new Dictionary<string, List<object[]>>();
    /// <summary>
    /// 短路径到获得对象完毕回调的映射关系
    /// </summary>
    protected Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>> _path2GetObjectCallBack = new Dictionary<string, List<Action<string, UnityEngine.Object, object[]>>>();
    /// <summary>
    /// 短路径到获得对象完毕回调的参数的映射关系
    /// </summary>
    protected Dictionary<string, List<object[]>> _path2GetObjectCallBackParams = new Dictionary<string, List<object[]>>();

    /// <summary>
    /// 加载中的资源（一帧同步加载多个时用）
    /// </summary>
    protected List<string> _inLoadingAssets = new List<string>();

    /// <summary>
    /// 清理资源时不需要被清理的资源
    /// </summary>
    protected List<string> _ignorePathListWhenClean = new List<string>();

    /// <summary>
    /// 构造
    /// </summary>
    public WBasePool(string groupName)
    {
        //创建根节点
        _groupRoot = new GameObject(groupName);
        // Every pool root hangs under the pool manager's root, so WEntry and WPoolManager must
        // exist before any pool is built.
        _groupRoot.transform.SetParent(WEntry.instance.GetManager<WPoolManager>().poolGroupRoot.transform);
        // Inactive root: anything parented below it stays inactive in the hierarchy until it is
        // taken back out.
        _groupRoot.SetActive(false);
    }

    /// <summary>
    /// 主资源是否依赖资源
    /// </summary>
    protected virtual bool mainAssetIsDependAsset
    {
        // Passed to the main bundle's LoadBundle call in WNoneInstancePool as its third argument.
        get { return true; }
    }

    /// <summary>
    /// 是否保留主资源的AB（不建议设置为false）
    /// </summary>
    protected virtual bool saveMainAssetBundle
    {
        // Passed to the main bundle's LoadBundle call in WNoneInstancePool as its last argument.
        get { return true; }
    }

    /// <summary>
    /// 自己定义的预加载单个资源的外部调用接口
    /// </summary>
    /// <param name="shortPath">资源的短路径</param>
    /// <param name="count">预加载个数</param>
    /// <param name="callBack">预加载完成回调</param>
    /// <param name="args">预加载完成回调的参数</param>
    public virtual void Preload(string shortPath, uint count = 1, Action<string, object[]> callBack = null, params object[] args)
    {
    }

    /// <summary>
    /// 自己定义的获取单个UnityEngine.Object资源的外部调用接口
    /// </summary>
    /// <typeparam name="T">对象类型</typeparam>
    /// <param name="shortPath">资源的短路径</param>
    /// <returns>与资源接近的对象实例</returns>
    public virtual T GetObjectSync<T>(string shortPath)
        where T : UnityEngine.Object
    {
        return null;
    }

    /// <summary>
    /// 自己定义的获取单个UnityEngine.Object资源的外部调用接口
    /// </summary>
    /// <param name="shortPath">资源的短路径</param>
    /// <param name="callBack">获得对象完成回调</param>
    /// <param name="callBackArgs">获得对象完成回调的参数</param>
    public virtual void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {
    }


    /// <summary>
    /// 自己定义的释放的外部调用接口
    /// </summary>
    /// <param name="shortPath">资源的短路径</param>
    public virtual void UnLoadAsset(string shortPath)
    {
    }

    /// <summary>
    /// 自己定义的释放的外部调用接口，与上面的做区分
    /// </summary>
    /// <param name="asset">资源</param>
    public void UnLoadAsset(UnityEngine.Object asset)
    {
        if (asset != null)
        {
            // Stops after the first match, because the overridden UnLoadAsset can remove the key
            // from _path2Asset, and enumerating further would then throw. A null asset does
            // nothing.
            foreach (string path in _path2Asset.Keys)
            {
                if (_path2Asset[path] == asset)
                {
                    UnLoadAsset(path);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 标记清除的时候需要将该资源剔除
    /// </summary>
    public virtual bool MarkAssetIgnoreWhenClean(string shortPath)
    {
        // The base only reports success; WNoneInstancePool records the path.
        return true;
    }

    /// <summary>
    /// 释放函数
    /// </summary>
    public override void DoDestroy()
    {
        base.DoDestroy();

        if (_groupRoot != null)
        {
            // Immediate destroy also removes every pooled child under the root within this call.
            GameObject.DestroyImmediate(_groupRoot);
        }
    }

    /// <summary>
    /// 资源加载完成
    /// </summary>
    protected virtual void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {
        
    }

    /// <summary>
    /// 资源是否存在
    /// </summary>
    /// <param name="shortPath"></param>
    /// <returns></returns>
    public virtual bool IsAssetExists(string shortPath)
    {
        UnityEngine.Object asset = null;
        // A key that maps to null, or to a destroyed Unity object, counts as missing.
        if (_path2Asset.TryGetValue(shortPath, out asset))
        {
            return (asset != null);
        }
        return false;
    }
}
