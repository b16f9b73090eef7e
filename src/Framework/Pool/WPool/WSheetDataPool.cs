/*
 * Loads data-sheet assets and registers each ScriptableObject by its runtime type, both by asset
 * name and in load order. GetSheet then returns either the first sheet of a type or the one with a
 * given name.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// DataSheet池
/// </summary>
public class WSheetDataPool : WNoneInstancePool
{
    Dictionary<System.Type, Dictionary<string, ScriptableObject>> _allStaticAssetDict = new Dictionary<System.Type, Dictionary<string, ScriptableObject>>();
    Dictionary<System.Type, List<ScriptableObject>> _allStaticAssetList = new Dictionary<System.Type, List<ScriptableObject>>();

    public WSheetDataPool() : base("DataSheet")
    {
    }

    protected override bool mainAssetIsDependAsset { get { return false; } }

    protected override bool saveMainAssetBundle { get { return false; } }

    protected override void OnAssetLoadBack(string shortPath, Object asset)
    {
        base.OnAssetLoadBack(shortPath, asset);

        if (asset is ScriptableObject)
        {
            System.Type type = asset.GetType();

            if (!_allStaticAssetDict.ContainsKey(type))
            {
                _allStaticAssetDict.Add(type, new Dictionary<string, ScriptableObject>());
            }
            // Names must be unique within a type, because Dictionary.Add throws on a second asset
            // with the same name.
            _allStaticAssetDict[type].Add(asset.name, asset as ScriptableObject);

            if (!_allStaticAssetList.ContainsKey(type))
            {
                _allStaticAssetList.Add(type, new List<ScriptableObject>());
            }
            _allStaticAssetList[type].Add(asset as ScriptableObject);
        }
    }

    /// <summary>
    /// 获取指定数据表
    /// </summary>
    public T GetSheet<T>(string sheetName = "") where T : class
    {
        // Lookup uses exactly typeof(T), so a sheet stored under a derived type is not found
        // through its base type.
        System.Type type = typeof(T);
        if (string.IsNullOrEmpty(sheetName))
        {
            // With no name, the earliest loaded sheet of the type is returned.
            if (_allStaticAssetList.ContainsKey(type) && _allStaticAssetList[type].Count > 0)
            {
                return _allStaticAssetList[type][0] as T;
            }
        }
        else
        {
            if (_allStaticAssetDict.ContainsKey(type))
            {
                if (_allStaticAssetDict[type].ContainsKey(sheetName))
                {
                    return _allStaticAssetDict[type][sheetName] as T;
                }
                else
                {
                    // The error is logged only when the type is known but the name is not; an
                    // unknown type returns null without a log.
                    UnityEngine.Debug.LogError("无法获取 " + type.ToString() + " 类型的数据表 " + sheetName);
                }
            }
        }

        return null;
    }
}
