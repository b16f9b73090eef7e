/*
 * Loads atlases only through Preload and unloading: both ways of getting an object throw a
 * SystemException, so callers cannot read an atlas from this pool.
 */
using UnityEngine;
using System;

public class WAtlasPool : WNoneInstancePool
{
    public WAtlasPool() : base("Atlas")
    {

    }

    public override void GetObjectNoSync(string shortPath, Action<string, UnityEngine.Object, object[]> callBack = null, params object[] callBackArgs)
    {
        throw new SystemException("AtlasPool 错误的使用姿势!");
    }

    public override T GetObjectSync<T>(string shortPath)
    {
       throw new SystemException("AtlasPool 错误的使用姿势!");
    }
}
