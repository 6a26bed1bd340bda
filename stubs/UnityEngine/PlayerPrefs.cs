// Stand-in for Unity's UnityEngine.PlayerPrefs (headless engine stand-in): in memory, saved to and loaded from a JSON file the host names.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs = new Dictionary<string, object>();
        public static string FilePath;

        public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { object v; return prefs.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
        public static void SetInt(string key, int value) { prefs[key] = value; }
        public static void SetString(string key, string value) { prefs[key] = value ?? ""; }
        public static bool HasKey(string key) { return prefs.ContainsKey(key); }
        public static void DeleteAll() { prefs.Clear(); }

        /// <summary>
        /// Writes only when FilePath is set, to that JSON file; Unity saves prefs to platform
        /// storage on its own.
        /// </summary>
        public static void Save()
        {
            if (!string.IsNullOrEmpty(FilePath)) File.WriteAllText(FilePath, JsonConvert.SerializeObject(prefs, Formatting.Indented));
        }

        public static void Load()
        {
            prefs.Clear();
            if (string.IsNullOrEmpty(FilePath) || !File.Exists(FilePath)) return;
            foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
            {
                JTokenType t = p.Value.Type;
                prefs[p.Name] = t == JTokenType.Integer ? (int)p.Value : t == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
            }
        }
    }
}
