// Stand-in for Unity's UnityEngine.Resources and TextAsset: assets are plain files under
// <dataPath>/Resources (prefabs <path>.prefab.json, ScriptableObjects <path>.json, text files,
// any other file = a blank asset of the asked type); a missing file gives null, as in Unity.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string m_text;

        public TextAsset() : this("") { }

        public TextAsset(string text)
        {
            m_text = text ?? "";
        }

        public string text => m_text;
        public override string ToString() => m_text;
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        private static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string basePath = Path.Combine(Path.Combine(Engine.DataPath, "Resources"), path.Replace('/', Path.DirectorySeparatorChar));

            bool wantsObject = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface;
            if (wantsObject && File.Exists(basePath + ".prefab.json"))
            {
                string key = "prefab:" + path;
                if (!(s_cache.TryGetValue(key, out Object prefab) && prefab))
                {
                    prefab = SceneFiles.LoadPrefab(basePath + ".prefab.json", path, go => s_cache[key] = go);
                }
                var root = (GameObject)prefab;
                if (type == typeof(Object) || type == typeof(GameObject)) return root;
                return root.GetComponent(type);
            }

            // Only the concrete ScriptableObject type reaches this branch. Asked for as Object, a
            // .json file is returned below as a TextAsset, and asked for as an abstract base,
            // nothing is found. Unity instead returns the ScriptableObject stored at that path.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(basePath + ".json"))
            {
                return Cached("data:" + type.FullName + ":" + path,
                    () => SceneFiles.LoadScriptableObject(basePath + ".json", type, Path.GetFileName(path)));
            }

            if (type == typeof(Object) || type == typeof(TextAsset))
            {
                foreach (string extension in s_textExtensions)
                {
                    string file = basePath + extension;
                    if (File.Exists(file))
                    {
                        return Cached("text:" + path, () => new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) });
                    }
                }
                return null;
            }

            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && !wantsObject && !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string folder = Path.GetDirectoryName(basePath);
                string name = Path.GetFileName(basePath);
                if (Directory.Exists(folder) && Directory.GetFiles(folder, name + ".*").Length > 0)
                {
                    // Any other asset type, such as a Sprite or an AudioClip, comes back as a
                    // blank instance named after the file, with the file's content never read.
                    // Unity instead loads the data the asset holds.
                    return Cached("asset:" + type.FullName + ":" + path, () =>
                    {
                        Object blank = SceneFiles.CreatePlaceholder(type);
                        if (blank != null) blank.name = name;
                        return blank;
                    });
                }
            }
            return null;
        }

        private static Object Cached(string key, Func<Object> load)
        {
            if (s_cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object loaded = load();
            if (loaded != null) s_cache[key] = loaded;
            return loaded;
        }

        /// <summary>Every object of the type, inactive ones, prefab assets and placeholders included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Engine.s_objects.ToArray())
            {
                if (go.m_destroyed) continue;
                if (go is T t) found.Add(t);
                foreach (Component c in go.m_components)
                {
                    if (!c.m_destroyed && c is T tc) found.Add(tc);
                }
            }
            foreach (Object asset in s_cache.Values)
            {
                if (!(asset is GameObject) && asset && asset is T ta && !found.Contains(ta)) found.Add(ta);
            }
            return found.ToArray();
        }

        /// <summary>The next Load reads the file again.</summary>
        public static void UnloadAsset(Object assetToUnload) => Forget(assetToUnload);

        internal static void Forget(Object asset)
        {
            foreach (var pair in new List<KeyValuePair<string, Object>>(s_cache))
            {
                if (ReferenceEquals(pair.Value, asset)) s_cache.Remove(pair.Key);
            }
        }

        internal static void ClearCache() => s_cache.Clear();
    }
}
