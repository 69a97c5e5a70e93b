// Stand-in for the Unity engine: Input (key, mouse and axis state set by the host for the next frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> s_PendKeys = new HashSet<KeyCode>(), s_Keys = new HashSet<KeyCode>();
        static readonly HashSet<int> s_PendMouse = new HashSet<int>(), s_Mouse = new HashSet<int>(), s_MouseUp = new HashSet<int>(), s_MouseReleased = new HashSet<int>();
        static readonly Dictionary<string, float> s_PendAxes = new Dictionary<string, float>(), s_Axes = new Dictionary<string, float>();

        public static void PressKey(KeyCode key) => s_PendKeys.Add(key);
        public static void PressMouse(int button) => s_PendMouse.Add(button);
        public static void SetAxis(string axisName, float value) => s_PendAxes[axisName] = value;
        public static void SetMousePosition(Vector3 position) => mousePosition = position;

        public static Vector3 mousePosition { get; private set; }
        public static bool GetKey(KeyCode key) => s_Keys.Contains(key);
        /// <summary>
        /// GetKeyDown matches GetKey here: both hold only for the frame after PressKey, whereas in
        /// Unity GetKey stays true for as long as a key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => s_Keys.Contains(key);
        public static bool GetMouseButton(int button) => s_Mouse.Contains(button);
        public static bool GetMouseButtonDown(int button) => s_Mouse.Contains(button);
        public static bool GetMouseButtonUp(int button) => s_MouseUp.Contains(button);
        /// <summary>
        /// An axis name that was not set and is neither Horizontal nor Vertical gives 0 here,
        /// whereas Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : KeyAxis(axisName);

        // Unity's default Input Manager keys for the two movement axes (a pressed key gives the full
        // value, without the manager's smoothing).
        static float KeyAxis(string axisName) => axisName == "Horizontal" ? Held(KeyCode.RightArrow, KeyCode.D) - Held(KeyCode.LeftArrow, KeyCode.A)
            : axisName == "Vertical" ? Held(KeyCode.UpArrow, KeyCode.W) - Held(KeyCode.DownArrow, KeyCode.S) : 0f;
        static float Held(KeyCode a, KeyCode b) => s_Keys.Contains(a) || s_Keys.Contains(b) ? 1f : 0f;

        static void Move<T>(HashSet<T> from, HashSet<T> to) { to.Clear(); to.UnionWith(from); from.Clear(); }
        internal static void BeginFrame()
        {
            Move(s_PendKeys, s_Keys);
            Move(s_MouseReleased, s_MouseUp); Move(s_PendMouse, s_Mouse);
            s_Axes.Clear();
            foreach (var kv in s_PendAxes) s_Axes[kv.Key] = kv.Value;
            s_PendAxes.Clear();
        }
        public static void EndFrame()
        {
            s_Keys.Clear();
            Move(s_Mouse, s_MouseReleased); s_MouseUp.Clear();
            s_Axes.Clear();
        }
        internal static void Reset()
        {
            foreach (var s in new[] { s_PendKeys, s_Keys }) s.Clear();
            foreach (var s in new[] { s_PendMouse, s_Mouse, s_MouseUp, s_MouseReleased }) s.Clear();
            s_PendAxes.Clear(); s_Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
