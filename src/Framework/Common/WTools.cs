/*
 * Extension helpers for layers, list copies, bundle paths and localized text.
 * GetAssetDependInfoList turns an asset's short path into a bundle name with
 * GetBundleNameByShortPath, looks that name up in each project manifest held by WMainfestPool, and
 * returns BundleInfo entries for loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class WTools
{
    public static void SetLayer(this GameObject go, int layer, bool recursive)
    {
        go.layer = layer;
        if (recursive)
        {
            for (int i = 0, imax = go.transform.childCount; i < imax; i++)
            {
                go.transform.GetChild(i).gameObject.SetLayer(layer, true);
            }
        }
    }

    /// <summary>
    /// 拷贝为新的列表（遍历时可修改原集合）
    /// </summary>
    public static List<T> ToDynList<T>(this IEnumerable<T> src)
    {
        return new List<T>(src);
    }

    public static string GetAssetPathPrefix(EResourcesProject project)
    {
        return project == EResourcesProject.Resources ? WDefine.project_resources_bundle_folder_name : string.Empty;
    }

    /// <summary>
    /// 短路径去掉工程前缀后即为清单里的包名
    /// </summary>
    public static string GetBundleNameByShortPath(this string shortPath)
    {
        // Projects strictly between Min and Max are tried in enum order, and the first whose
        // prefix plus '/' starts the path wins; for example, with prefix P, "P/ui/a" gives "ui/a".
        // Every project other than Resources has an empty prefix, so it matches only paths that
        // begin with '/'. A path that matches none gives an empty string.
        for (EResourcesProject project = EResourcesProject.Min + 1; project < EResourcesProject.Max; project++)
        {
            string prefix = GetAssetPathPrefix(project) + "/";
            if (shortPath.StartsWith(prefix))
            {
                return shortPath.Substring(prefix.Length);
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// 主资源包在前，依赖包在后；清单里没有的路径只返回主资源包
    /// </summary>
    public static List<BundleInfo> GetAssetDependInfoList(this string shortPath)
    {
        List<BundleInfo> infoList = new List<BundleInfo>();
        WMainfestPool mainfestPool = WEntry.instance.GetLogic<WMainfestPool>();
        // The lookup uses the lowercased path, because IndexOf compares names case-sensitively.
        string bundleName = shortPath.ToLower().GetBundleNameByShortPath();

        foreach (KeyValuePair<EResourcesProject, AssetBundleManifest> kv in mainfestPool.project2manifest)
        {
            // Projects with no manifest, or whose bundle list lacks the name, are skipped. The
            // first manifest that holds it yields the main bundle followed by all of its
            // dependencies, each linked back to the main entry.
            if (kv.Value == null || Array.IndexOf(mainfestPool.manifest2allbundlenames[kv.Value], bundleName) == -1)
            {
                continue;
            }

            BundleInfo mainInfo = new BundleInfo(bundleName, false, kv.Value.GetAssetBundleHash(bundleName), null);
            mainInfo.shortPath = shortPath;
            infoList.Add(mainInfo);
            foreach (string dependName in kv.Value.GetAllDependencies(bundleName))
            {
                BundleInfo dependInfo = new BundleInfo(dependName, false, kv.Value.GetAssetBundleHash(dependName), mainInfo);
                dependInfo.shortPath = GetAssetPathPrefix(kv.Key) + "/" + dependName;
                mainInfo.directDependBundles.Add(dependInfo);
                infoList.Add(dependInfo);
            }
            return infoList;
        }

        // When no manifest holds the bundle, one entry with an empty hash is returned, flagged by
        // IsMainfestBundlesPath.
        BundleInfo info = new BundleInfo(bundleName, mainfestPool.IsMainfestBundlesPath(shortPath), new Hash128(), null);
        info.shortPath = shortPath;
        infoList.Add(info);
        return infoList;
    }

    public static string GetLanguageText(this int textId)
    {
        TextRowData rowData = WEntry.instance.GetLogic<WSheetDataPool>().GetSheet<TextSheetData>().GetRowData(textId);
        // Any language other than Chinese falls back to the English column.
        return WEntry.instance.config.currentLanguage == SystemLanguage.Chinese ? rowData.chinese : rowData.english;
    }
}
