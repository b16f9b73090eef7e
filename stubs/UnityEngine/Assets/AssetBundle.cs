// Stand-in for the Unity engine, not Unity: AssetBundle, AssetBundleManifest and Caching over the
// project's JSON bundle files (one asset per bundle, see BundleFile.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class AssetBundle : Object
    {
        private static readonly Dictionary<string, AssetBundle> _loaded = new Dictionary<string, AssetBundle>();

        static AssetBundle()
        {
            StandIn.onReset += () => _loaded.Clear();
        }

        private string _source;
        private JsonElement _root;
        private Object _asset;

        internal static AssetBundle Load(string source, string text)
        {
            if (_loaded.ContainsKey(source))
            {
                Debug.LogError("The AssetBundle '" + source + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            JsonElement root;
            try
            {
                using var doc = JsonDocument.Parse(text);
                root = doc.RootElement.Clone();
            }
            catch (JsonException e)
            {
                Debug.LogError("Failed to read the AssetBundle '" + source + "': " + e.Message);
                return null;
            }
            var bundle = new AssetBundle { name = Path.GetFileName(source), _source = source, _root = root };
            _loaded[source] = bundle;
            return bundle;
        }

        private Object asset
        {
            get
            {
                if (_asset == null) _asset = BundleFile.Build(_root);
                return _asset;
            }
        }

        public Object LoadAsset(string name) => LoadAsset<Object>(name);

        public T LoadAsset<T>(string name) where T : Object =>
            string.Equals(name, asset.name, StringComparison.OrdinalIgnoreCase) ? asset as T : null;

        public T[] LoadAllAssets<T>() where T : Object => asset is T t ? new[] { t } : new T[0];

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && _asset != null) DestroyImmediate(_asset);
            _loaded.Remove(_source);
            DestroyImmediate(this);
        }
    }

    public sealed class AssetBundleManifest : Object
    {
        private readonly List<string> _names = new List<string>();
        private readonly Dictionary<string, Hash128> _hashes = new Dictionary<string, Hash128>();
        private readonly Dictionary<string, string[]> _dependencies = new Dictionary<string, string[]>();

        internal AssetBundleManifest(JsonElement root)
        {
            foreach (JsonElement b in root.GetProperty("bundles").EnumerateArray())
            {
                string n = b.GetProperty("name").GetString();
                _names.Add(n);
                _hashes[n] = Hash128.Parse(b.GetProperty("hash").GetString());
                _dependencies[n] = b.TryGetProperty("dependencies", out JsonElement d) ? d.EnumerateArray().Select(x => x.GetString()).ToArray() : new string[0];
            }
        }

        public string[] GetAllAssetBundles() => _names.ToArray();
        public Hash128 GetAssetBundleHash(string assetBundleName) => _hashes.TryGetValue(assetBundleName, out Hash128 h) ? h : default;
        public string[] GetDirectDependencies(string assetBundleName) => _dependencies.TryGetValue(assetBundleName, out string[] d) ? d : new string[0];

        public string[] GetAllDependencies(string assetBundleName)
        {
            var all = new List<string>();
            var todo = new Queue<string>(GetDirectDependencies(assetBundleName));
            while (todo.Count > 0)
            {
                string d = todo.Dequeue();
                if (all.Contains(d)) continue;
                all.Add(d);
                foreach (string dd in GetDirectDependencies(d)) todo.Enqueue(dd);
            }
            return all.ToArray();
        }
    }

    public static class Caching
    {
        private static string root => Path.Combine(Application.persistentDataPath, "UnityCache");

        // As Unity: keyed by the url's file name (domain and path stripped) and the hash.
        internal static string CachedFile(string url, Hash128 hash) => Path.Combine(root, Path.GetFileName(url.Split('?')[0]), hash.ToString());

        public static bool ClearCache()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
            return true;
        }

        public static bool IsVersionCached(string url, Hash128 hash)
        {
            return hash.isValid && File.Exists(CachedFile(url, hash));
        }
    }
}
