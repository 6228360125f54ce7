// Stand-in for the Unity engine (not the real engine): Resources. Load looks in the "Resources" folder beside
// the program (or the folder the host sets): a text file under the path gives a TextAsset; anything else
// (prefabs, textures, materials are engine assets) gives null. Every path asked for is recorded in Player.ResourceRequests.
using System;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".txt", ".xml", ".json", ".bytes", ".csv", ".html", ".htm", ".yaml" };

        public static string Folder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Player.ResourceRequests.Add(path);
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            foreach (string ext in s_textExtensions)
            {
                string file = Path.Combine(Folder, path + ext);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
