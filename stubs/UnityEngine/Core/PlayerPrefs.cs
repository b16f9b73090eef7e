// Stand-in for the Unity engine (PlayerPrefs), not Unity: a JSON file under Application.persistentDataPath,
// written on each change, read at first use after StandIn.Reset.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Values are kept with a type prefix: "i:", "f:" or "s:".
        static Dictionary<string, string> _values;

        static string path => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, string> values => _values ??= File.Exists(path)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
            : new Dictionary<string, string>();

        internal static void Reset() => _values = null;

        static string Get(string key, string type) => values.TryGetValue(key, out var v) && v.StartsWith(type) ? v.Substring(2) : null;
        /// <summary>
        /// Every SetInt, SetFloat, SetString and DeleteKey rewrites the whole file at once, while
        /// Unity keeps changes in memory until Save is called or the application quits.
        /// </summary>
        static void Set(string key, string value) { values[key] = value; Save(); }

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void DeleteKey(string key) { values.Remove(key); Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Get(key, "i:") is string v ? int.Parse(v) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Get(key, "f:") is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Get(key, "s:") ?? defaultValue;
        public static void SetInt(string key, int value) => Set(key, "i:" + value);
        public static void SetFloat(string key, float value) => Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "s:" + value);

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(path, JsonSerializer.Serialize(values));
        }
    }
}
