// Stand-in for the Unity engine, not Unity's code: no input device is read. Input holds the state the host
// sets (mouse, named buttons and axes, touches); a press reads as down on the first frame it is held.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;

        // Host side: hold or release a mouse button or a named button, and set an axis.
        public static void SetMouseButton(int button, bool down) => Set("mouse" + button, down);
        public static void SetButton(string buttonName, bool down) => Set(buttonName, down);
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        static void Set(string key, bool down)
        {
            if (down) held.Add(key);
            else held.Remove(key);
        }

        public static bool GetMouseButton(int button) => GetButton("mouse" + button);
        public static bool GetMouseButtonDown(int button) => GetButtonDown("mouse" + button);
        public static bool GetMouseButtonUp(int button) => GetButtonUp("mouse" + button);
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !heldBefore.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !held.Contains(buttonName) && heldBefore.Contains(buttonName);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;

        internal static void EndFrame()
        {
            heldBefore.Clear();
            heldBefore.UnionWith(held);
        }
        internal static void Clear()
        {
            held.Clear(); heldBefore.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }
}
