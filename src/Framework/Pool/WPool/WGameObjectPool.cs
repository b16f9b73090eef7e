/*
 * Forces every request, load result and unload onto the single key WDefine.GAMEOBJECT_POOL_ASSET,
 * whatever path the caller passes, so all callers share one stored object.
 */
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
        shortPath = WDefine.GAMEOBJECT_POOL_ASSET;
        base.Preload(shortPath, count, callBack, args);
    }

    public override void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {
        shortPath = WDefine.GAMEOBJECT_POOL_ASSET;
        base.GetObjectNoSync(shortPath, callBack, callBackArgs);
    }

    public override T GetObjectSync<T>(string shortPath)
    {
        shortPath = WDefine.GAMEOBJECT_POOL_ASSET;
        return base.GetObjectSync<T>(shortPath);
    }

    protected override void OnAssetLoadBack(string shortPath, UnityEngine.Object asset)
    {
        shortPath = WDefine.GAMEOBJECT_POOL_ASSET;

        // While nothing is stored under the key, the loaded asset is swapped for a new empty
        // GameObject. The base then stores that object and parents it under the group root.
        if (!_path2Asset.ContainsKey(WDefine.GAMEOBJECT_POOL_ASSET))
        {
            asset = new GameObject("一个假的预设，避开动态实例化!");
        }

        base.OnAssetLoadBack(shortPath, asset);
    }

    public override void UnLoadAsset(string shortPath)
    {
        shortPath = WDefine.GAMEOBJECT_POOL_ASSET;
        base.UnLoadAsset(shortPath);
    }
}
