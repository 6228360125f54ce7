// Stand-in for the Unity engine (not the real engine): Input, fed by the host (UnityEngine.Internal.Player
// drives frames; the host sets the mouse, keys and touches here between frames). Down/up states last one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static readonly bool[] s_buttons = new bool[3];
        static readonly bool[] s_buttonsDown = new bool[3];
        static readonly bool[] s_buttonsUp = new bool[3];
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
        static Touch[] s_touches = new Touch[0];

        /// <summary>
        /// The host can set this here, but in Unity mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }
        public static bool GetMouseButtonUp(int button) { return s_buttonsUp[button]; }

        /// <summary>
        /// An axis that was never set gives 0, and a set value comes back as stored, with no
        /// smoothing. Unity throws an ArgumentException for an axis that is not set up in its input
        /// settings.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return s_axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        #region Fed by the host

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_keys.Add(key)) s_keysDown.Add(key);
            if (!pressed && s_keys.Remove(key)) s_keysUp.Add(key);
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (pressed && !s_buttons[button]) s_buttonsDown[button] = true;
            if (!pressed && s_buttons[button]) s_buttonsUp[button] = true;
            s_buttons[button] = pressed;
        }

        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

        public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }

        // After each frame: the one-frame down/up states end.
        internal static void EndFrame()
        {
            s_keysDown.Clear();
            s_keysUp.Clear();
            for (int i = 0; i < s_buttons.Length; i++) { s_buttonsDown[i] = false; s_buttonsUp[i] = false; }
        }

        #endregion
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4,
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        KeypadEnter = 271,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
    }
}
