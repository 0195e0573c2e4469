// Stand-in for Unity's Input: key and axis state that the host and tests set (UnityEngine)
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, D = 100, F = 102, R = 114, F2 = 283, LeftShift = 304, LeftControl = 306, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_LastFrameKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_FrameKeys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

        public static void SetAxis(string axisName, float value)
        {
            s_Axes[axisName] = value;
        }

        internal static void NextFrame()
        {
            s_LastFrameKeys.Clear();
            s_LastFrameKeys.UnionWith(s_FrameKeys);
            s_FrameKeys.Clear();
            s_FrameKeys.UnionWith(s_Keys);
        }

        internal static void Reset()
        {
            s_Keys.Clear();
            s_LastFrameKeys.Clear();
            s_FrameKeys.Clear();
            s_Axes.Clear();
        }

        public static bool GetKey(KeyCode key) => s_FrameKeys.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_FrameKeys.Contains(key) && !s_LastFrameKeys.Contains(key);

        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        /// <summary>
        /// An unknown axis gives 0 here; Unity throws an ArgumentException for an axis the Input
        /// Manager lacks.
        /// </summary>
        public static float GetAxis(string axisName) => s_Axes.TryGetValue(axisName, out float v) ? v : 0f;

        /// <summary>
        /// Always zero, unlike Unity's pointer position in pixels.
        /// </summary>
        public static Vector3 mousePosition => Vector3.zero;
    }
}
