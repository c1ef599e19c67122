// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value settings kept in PlayerPrefs.json under
// Application.persistentDataPath, read on first use and written by Save (and when the player quits).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        /// <summary>
        /// This stub keeps the values in a JSON file under persistentDataPath, unlike Unity, which
        /// uses a platform store such as the Windows registry or a macOS plist.
        /// </summary>
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    var o = JObject.Parse(File.ReadAllText(FilePath));
                    foreach (var p in o.Properties())
                    {
                        var v = (JObject)p.Value;
                        if (v["int"] != null) s_Values[p.Name] = (int)v["int"];
                        else if (v["float"] != null) s_Values[p.Name] = (float)v["float"];
                        else s_Values[p.Name] = (string)v["string"];
                    }
                }
                return s_Values;
            }
        }

        /// <summary>Forgets the values in memory (the next call reads the file again).</summary>
        internal static void Unload() { s_Values = null; }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();

        public static void Save()
        {
            var o = new JObject();
            foreach (var kv in Values)
            {
                var kind = kv.Value is int ? "int" : kv.Value is float ? "float" : "string";
                o[kv.Key] = new JObject { [kind] = JToken.FromObject(kv.Value) };
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, o.ToString(Formatting.Indented));
        }
    }
}
