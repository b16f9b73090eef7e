/*
 * Loads the bundle manifest of each resource project and answers whether a path or bundle name
 * exists in one of them. A static constructor maps each project to its manifest path and
 * version-info path. PreLoadAllManifest queues a load for each manifest path. OnAssetLoadBack then
 * records the manifest per project and caches its full bundle-name list, which the lookup methods
 * search.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MainFest对象池
/// </summary>
public class WMainfestPool : WNoneInstancePool
{
    public static Dictionary<EResourcesProject, string> project2manifestPath;
    public static Dictionary<EResourcesProject, string> project2versionInfoPath;

    public Dictionary<EResourcesProject, AssetBundleManifest> project2manifest = new Dictionary<EResourcesProject, AssetBundleManifest>();

    private Dictionary<AssetBundleManifest, string[]> _manifest2allbundlenames = new Dictionary<AssetBundleManifest, string[]>();

    static WMainfestPool()
    {
        project2manifestPath = new Dictionary<EResourcesProject, string>();
        project2versionInfoPath = new Dictionary<EResourcesProject, string>();

        int[] values = System.Enum.GetValues(typeof(EResourcesProject)) as int[];
        EResourcesProject project = EResourcesProject.Min;
        string prefix = string.Empty;
        for (int i = 0, cnt = values.Length; i < cnt; i++)
        {
            project = (EResourcesProject)values[i];
            // Only values strictly between Min and Max get paths.
            if (project > EResourcesProject.Min && project < EResourcesProject.Max)
            {
                prefix = WTools.GetAssetPathPrefix(project);

                // Example: a prefix of "p" gives the manifest path "p/p" and the version path
                // "p/assets/version.asset.bundle".
                project2manifestPath.Add(project, prefix + "/" + prefix);
                project2versionInfoPath.Add(project, prefix + "/assets/version.asset.bundle");
            }
        }
    }
    public WMainfestPool() : base("Manifest")
    {
    }

    protected override bool mainAssetIsDependAsset { get { return false; } }

    protected override bool saveMainAssetBundle { get { return false; } }

    public Dictionary<AssetBundleManifest, string[]> manifest2allbundlenames { get { return _manifest2allbundlenames; } }

    public void PreLoadAllManifest()
    {
        int[] values = System.Enum.GetValues(typeof(EResourcesProject)) as int[];
        EResourcesProject project = EResourcesProject.Min;
        for (int i = 0, cnt = values.Length; i < cnt; i++)
        {
            project = (EResourcesProject)values[i];
            if (project > EResourcesProject.Min && project < EResourcesProject.Max)
            {
                if (project2manifestPath.ContainsKey(project))
                {
                    // Queued with no callback; the result is picked up in OnAssetLoadBack instead.
                    Preload(project2manifestPath[project], 0);
                }
            }
        }
    }

    protected override void OnAssetLoadBack(string shortPath, Object asset)
    {
        // The base call comes first so the asset is stored before it is indexed here.
        base.OnAssetLoadBack(shortPath, asset);

        foreach (var keyValue in project2manifestPath)
        {
            if (shortPath == keyValue.Value)
            {
                AssetBundleManifest manifest = asset as AssetBundleManifest;
                // Only the first manifest per project is kept. An asset that is not an
                // AssetBundleManifest is recorded as null and adds no bundle names.
                if (!project2manifest.ContainsKey(keyValue.Key))
                {
                    project2manifest.Add(keyValue.Key, manifest);
                    if (manifest != null && !_manifest2allbundlenames.ContainsKey(manifest))
                    {
                        // GetAllAssetBundles is called once per manifest; later lookups search
                        // this cached array.
                        _manifest2allbundlenames.Add(manifest, manifest.GetAllAssetBundles());
                    }
                }
            }
        }
    }

    /// <summary>
    /// 是否为主manifest资源路径
    /// </summary>
    /// <param name="shortPath"></param>
    /// <returns></returns>
    public bool IsMainfestBundlesPath(string shortPath)
    {
        foreach (var item in project2manifestPath)
        {
            // Suffix match, so leading folders are allowed: "x/p/p" matches the manifest path
            // "p/p".
            if (shortPath.EndsWith(item.Value))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 是否为已存在的bundlename
    /// </summary>
    /// <param name="bundleName"></param>
    /// <returns></returns>
    public bool IsExistedBundleName(string bundleName)
    {
        foreach (var keyValue in _manifest2allbundlenames)
        {
            // Linear search over each cached array; it returns false until at least one manifest
            // has loaded.
            if (System.Array.IndexOf(keyValue.Value, bundleName) != -1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 是否为合法的shortpath
    /// </summary>
    /// <param name="shortPath"></param>
    /// <returns></returns>
    public bool IsValidShortPath(string shortPath)
    {
        // Manifest paths are accepted before any lookup, so they pass even before any manifest has
        // loaded.
        if (IsMainfestBundlesPath(shortPath))
        {
            return true;
        }

        string bundleName = shortPath.GetBundleNameByShortPath();
        // An empty derived bundle name is never valid.
        if (!string.IsNullOrEmpty(bundleName))
        {
            foreach (var keyValue in _manifest2allbundlenames)
            {
                if (System.Array.IndexOf(keyValue.Value, bundleName) != -1)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
