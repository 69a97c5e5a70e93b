// Stand-in for the Unity engine: Resources.Load (files under <dataPath>/Resources; no prefab assets exist).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only text assets load here, whereas Unity also loads prefabs, textures and other
            // asset types.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string folder = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            if (!Directory.Exists(folder)) return null;
            string[] files = Directory.GetFiles(folder);
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
                if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta"))
                    return new TextAsset(File.ReadAllBytes(file)) { name = name } as T;
            return null;
        }
    }
}
