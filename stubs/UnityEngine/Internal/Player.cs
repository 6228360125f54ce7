// Stand-in for the Unity engine (not the real engine): the player loop that the host drives.
// Step() runs one frame in the engine's order: Start (before a script's first Update), Update, LateUpdate,
// then the Destroy calls of the frame. Awake + OnEnable run when a script's object becomes active.
// The host also reads here what the program asked of the engine (levels, resources, quit).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
    public static class Player
    {
        // Every live script, in the order it was created.
        static readonly List<MonoBehaviour> s_scripts = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<Object, float>> s_destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly string[] s_messageNames = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationQuit" };

        // "LoadLevel Login", "LoadLevelAdditive Loading", ... in the order asked.
        public static readonly List<string> LevelRequests = new List<string>();

        // Paths given to Resources.Load, in the order asked.
        public static readonly List<string> ResourceRequests = new List<string>();

        // URLs given to Application.OpenURL.
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool QuitRequested { get; internal set; }

        public static float DefaultDeltaTime = 1f / 30f;

        #region Frames

        public static void Step() { Step(DefaultDeltaTime); }

        public static void Step(float deltaTime)
        {
            Time.BeginFrame(deltaTime);
            foreach (MonoBehaviour s in s_scripts.ToArray())
                if (!s.m_started && IsRunning(s))
                {
                    s.m_started = true;
                    Call(s, "Start");
                }
            foreach (MonoBehaviour s in s_scripts.ToArray())
                if (s.m_started && IsRunning(s)) Call(s, "Update");
            foreach (MonoBehaviour s in s_scripts.ToArray())
                if (s.m_started && IsRunning(s)) Call(s, "LateUpdate");
            foreach (KeyValuePair<Object, float> d in s_destroyQueue.ToArray())
                if (d.Value <= Time.time)
                {
                    s_destroyQueue.Remove(d);
                    if (d.Key) d.Key.DestroyNow();
                }
            Input.EndFrame();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        // Calls OnApplicationQuit on every live script and saves PlayerPrefs, as the engine does when the player closes.
        public static void Quit()
        {
            foreach (MonoBehaviour s in s_scripts.ToArray()) Call(s, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        static bool IsRunning(MonoBehaviour s)
        {
            return !s.m_destroyed && s.m_awoken && s.m_enabled && s.gameObject.activeInHierarchy;
        }

        #endregion

        #region Lifecycle (called by the engine types)

        internal static void QueueDestroy(Object obj, float delay = 0f)
        {
            s_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void ComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour s)) return;
            s_scripts.Add(s);
            if (s.gameObject.activeInHierarchy) Activate(s);
        }

        // A copied hierarchy is complete: register its scripts and wake the active ones.
        internal static void HierarchyCreated(GameObject root)
        {
            foreach (MonoBehaviour s in root.GetComponentsInChildren<MonoBehaviour>(true)) s_scripts.Add(s);
            if (root.activeInHierarchy) ActivationChanged(root, true);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour s && !s.m_destroyed)
                {
                    if (active) Activate(s);
                    else Deactivate(s);
                }
            foreach (Transform child in go.transform.Children())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour s) || !s.m_awoken || !s.gameObject.activeInHierarchy) return;
            if (s.m_enabled) Activate(s);
            else Deactivate(s);
        }

        internal static void ComponentDestroyed(Component c)
        {
            if (!(c is MonoBehaviour s)) return;
            Deactivate(s);
            if (s.m_awoken) Call(s, "OnDestroy");
            s_scripts.Remove(s);
        }

        static void Activate(MonoBehaviour s)
        {
            if (!s.m_awoken)
            {
                s.m_awoken = true;
                Call(s, "Awake");
            }
            if (s.m_enabled && !s.m_onEnableCalled && !s.m_destroyed && s.gameObject.activeInHierarchy)
            {
                s.m_onEnableCalled = true;
                Call(s, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour s)
        {
            if (!s.m_onEnableCalled) return;
            s.m_onEnableCalled = false;
            Call(s, "OnDisable");
        }

        #endregion

        #region Messages

        // Calls the script's method of that name (public or not, declared on its class or a base class);
        // an exception is logged and the frame goes on, as in the engine.
        static void Call(MonoBehaviour s, string message)
        {
            MethodInfo m = FindMessages(s.GetType())[message];
            if (m == null) return;
            try
            {
                m.Invoke(s, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        static Dictionary<string, MethodInfo> FindMessages(Type type)
        {
            Dictionary<string, MethodInfo> found;
            if (s_messages.TryGetValue(type, out found)) return found;
            found = new Dictionary<string, MethodInfo>();
            foreach (string name in s_messageNames)
            {
                MethodInfo m = null;
                for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                found[name] = m;
            }
            s_messages[type] = found;
            return found;
        }

        #endregion
    }
}
