// Stand-in for the Unity engine: PlayerPrefs (kept in PlayerPrefs.json in Application.persistentDataPath).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, object> prefs;

        static Dictionary<string, object> Prefs
        {
            get
            {
                string current = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (current != file)
                {
                    file = current;
                    prefs = null;
                    try { if (File.Exists(file)) prefs = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)); }
                    catch (JsonException) { }
                    prefs ??= new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        /// <summary>
        /// Each set writes the whole file to disk at once, unlike Unity, which keeps changes in
        /// memory until PlayerPrefs.Save or the application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            Prefs[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonConvert.SerializeObject(prefs, Formatting.Indented));
        }

        public static void SetString(string key, string value) => Set(key, value);
        public static void SetInt(string key, int value) => Set(key, value);
        public static string GetString(string key, string defaultValue) =>
            Prefs.TryGetValue(key, out object value) && value is string s ? s : defaultValue;
    }
}
