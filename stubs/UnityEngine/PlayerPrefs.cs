// Stand-in for the Unity engine (not the real engine): PlayerPrefs, kept in PlayerPrefs.json in
// Application.persistentDataPath. Read when first used; written by Save (and by Player.Quit, as the engine saves on quit).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> s_values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return s_values;
            }
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        // Each value is kept with its kind ("s:", "i:", "f:"); asking for another kind gives the default, as in the engine.
        static string Get(string key, string kind)
        {
            string value;
            return Values.TryGetValue(key, out value) && value.StartsWith(kind) ? value.Substring(kind.Length) : null;
        }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "s:") ?? defaultValue; }
        public static void SetString(string key, string value) { Values[key] = "s:" + value; }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, "i:"); return v != null ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, "f:"); return v != null ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue; }
        public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }

        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        // The data folder changed: the next use reads that folder's file.
        internal static void DropCache() { s_values = null; }
    }
}
