using System;
using UnityEngine;

/// <summary>
/// 通用对象池
/// </summary>
public class WGameObjectPool : WMultInstancePool
{
    public WGameObjectPool(): base("GameObjectPool")
    {
        
    }

    public override void Preload(string shortPath, uint count = 1, Action<string, object[]> callBack = null, params object[] args)
    {
        shortPath = "我是[特批]的TransfromPool允许的假资源地址~";
        base.Preload(shortPath, count, callBack, args);
    }

    public override void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {
        shortPath = "我是[特批]的TransfromPool允许的假资源地址~";
        base.GetObjectNoSync(shortPath, callBack, callBackArgs);
    }

    public override T GetObjectSync<T>(string shortPath)
    {
        shortPath = "我是[特批]的TransfromPool允许的假资源地址~";
        return base.GetObjectSync<T>(shortPath);
    }

    protected override void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {
        shortPath = "我是[特批]的TransfromPool允许的假资源地址~";

        if (!_path2Asset.ContainsKey("我是[特批]的TransfromPool允许的假资源地址~"))
        {
            asset = new GameObject("一个假的预设，避开动态实例化!");
        }

        base.OnAssetLoadBack(shortPath, asset);
    }

    public override void UnLoadAsset(string shortPath)
    {
        shortPath = "我是[特批]的TransfromPool允许的假资源地址~";
        base.UnLoadAsset(shortPath);
    }
}
