// Stand-in for Unity's UnityEngine.PlayerPrefs: key/value pairs kept in a JSON file under
// Application.persistentDataPath, written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private static string filePath;

        internal static void Load(string folder)
        {
            values.Clear();
            filePath = Path.Combine(folder, "PlayerPrefs.json");
            if (!File.Exists(filePath)) return;
            try
            {
                foreach (var pair in JObject.Parse(File.ReadAllText(filePath)))
                {
                    var entry = (JArray)pair.Value;
                    string type = (string)entry[0];
                    if (type == "int") values[pair.Key] = (int)entry[1];
                    else if (type == "float") values[pair.Key] = (float)entry[1];
                    else values[pair.Key] = (string)entry[1];
                }
            }
            catch (System.Exception e)
            {
                // A file that cannot be parsed leaves the stub empty with only a warning, a case
                // Unity's own storage does not show in this form.
                Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
            }
        }

        private static void Write()
        {
            // Until Load has set the path, every change stays in memory only, while Unity's
            // PlayerPrefs needs no such call and keeps its values on disk by itself.
            if (filePath == null) return;
            var root = new JObject();
            foreach (var pair in values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                root[pair.Key] = new JArray(type, JToken.FromObject(pair.Value));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, root.ToString());
        }

        public static bool HasKey(string key) => values.ContainsKey(key);

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) =>
            values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static float GetFloat(string key, float defaultValue) =>
            values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;

        public static string GetString(string key, string defaultValue) =>
            values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) { values[key] = value; Write(); }
        public static void SetFloat(string key, float value) { values[key] = value; Write(); }
        public static void SetString(string key, string value) { values[key] = value ?? ""; Write(); }
    }
}
