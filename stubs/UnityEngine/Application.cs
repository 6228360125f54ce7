// Stand-in for the Unity engine (not the real engine): Application. Level loads, URLs and Quit are recorded
// in UnityEngine.Internal.Player for the host to read (scenes are engine assets and are not built here).
using System;
using System.IO;
using UnityEngine.Internal;

namespace UnityEngine
{
    public static class Application
    {
        static string s_persistentDataPath = Path.Combine(Path.GetTempPath(), "Kingdoms");

        public static string loadedLevelName { get; private set; } = "";
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;

        // The folder of the program's files.
        public static string dataPath { get { return AppContext.BaseDirectory; } }

        // Where PlayerPrefs and other saved files go; the host or a test may point it elsewhere.
        public static string persistentDataPath
        {
            get { return s_persistentDataPath; }
            set
            {
                s_persistentDataPath = value;
                PlayerPrefs.DropCache();
            }
        }

        public static void LoadLevel(string name)
        {
            Player.LevelRequests.Add("LoadLevel " + name);
            loadedLevelName = name;
        }

        public static void LoadLevelAdditive(string name)
        {
            Player.LevelRequests.Add("LoadLevelAdditive " + name);
        }

        // The request is recorded and reported done at once (there is nothing to load).
        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            Player.LevelRequests.Add("LoadLevelAdditiveAsync " + name);
            return new AsyncOperation();
        }

        public static void OpenURL(string url) { Player.OpenedUrls.Add(url); }

        public static void Quit() { Player.QuitRequested = true; }
    }

    public class AsyncOperation
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
    }
}
