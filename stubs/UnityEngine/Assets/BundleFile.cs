// Stand-in for the Unity engine, not Unity: reads the asset a bundle file holds, one JSON object
// {"type":...,"name":...}: an AssetBundleManifest, a ScriptableObject, a "GameObject" prefab, or an art placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class BundleFile
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static Object Build(JsonElement root)
        {
            string type = root.GetProperty("type").GetString();
            if (type == "AssetBundleManifest") return new AssetBundleManifest(root) { name = "AssetBundleManifest" };
            if (type == "GameObject")
            {
                GameObject.buildingAsset = true;
                try { return Node(root); }
                finally { GameObject.buildingAsset = false; }
            }
            Type t = Resolve(type, typeof(Object));
            if (!typeof(ScriptableObject).IsAssignableFrom(t)) return Placeholder(root, t);
            var so = (ScriptableObject)Activator.CreateInstance(t, true);
            JsonUtility.Apply(root, so, false);
            so.name = root.GetProperty("name").GetString();
            Behaviour.Call(so, "Awake", null);
            Behaviour.Call(so, "OnEnable", null);
            return so;
        }

        // {"name":"x"} (with an optional "type") becomes a blank asset of the field's type; other keys set its properties.
        // {"node":"a/b"} names a component on a node below (e.g. ScrollRect.content): it is set once the tree exists (Node).
        internal static Object Placeholder(JsonElement e, Type fieldType)
        {
            if (e.TryGetProperty("node", out _)) return null;
            Type t = e.TryGetProperty("type", out JsonElement type) ? Resolve(type.GetString(), fieldType) : fieldType;
            var obj = (Object)Activator.CreateInstance(t, true);
            JsonUtility.Apply(e, obj, true);
            return obj;
        }

        private static GameObject Node(JsonElement e)
        {
            var go = new GameObject(e.GetProperty("name").GetString());
            if (e.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (e.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (e.TryGetProperty("components", out JsonElement components))
                foreach (JsonProperty c in components.EnumerateObject())
                {
                    Type t = Resolve(c.Name, typeof(Component));
                    JsonUtility.Apply(c.Value, t == typeof(Transform) ? go.transform : go.AddComponent(t), true);
                }
            if (e.TryGetProperty("children", out JsonElement children))
                foreach (JsonElement child in children.EnumerateArray()) Node(child).transform.SetParent(go.transform, false);
            if (components.ValueKind == JsonValueKind.Object)
                foreach (JsonProperty c in components.EnumerateObject())
                    foreach (JsonProperty p in c.Value.EnumerateObject())
                        if (p.Value.ValueKind == JsonValueKind.Object && p.Value.TryGetProperty("node", out JsonElement path))
                        {
                            Component target = go.GetComponent(Resolve(c.Name, typeof(Component)));
                            FieldInfo f = target.GetType().GetField(p.Name);
                            Transform node = go.transform.Find(path.GetString());
                            f.SetValue(target, node.GetComponent(f.FieldType));
                        }
            go.SetActive(!e.TryGetProperty("active", out JsonElement active) || active.GetBoolean());
            return go;
        }

        // A simple (or full) type name, looked up over the stand-in and the assemblies that use it.
        private static Type Resolve(string name, Type baseType)
        {
            if (_types.TryGetValue(name, out Type t) && baseType.IsAssignableFrom(t)) return t;
            t = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == typeof(Object).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == "UnityEngine"))
                .SelectMany(a => a.GetTypes())
                .FirstOrDefault(x => (x.Name == name || x.FullName == name) && baseType.IsAssignableFrom(x))
                ?? throw new TypeLoadException("No type named " + name + " deriving from " + baseType.Name);
            _types[name] = t;
            return t;
        }
    }
}
