// Part of the stand-in for the Unity engine: input state the host sets (setters are stand-in only).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<int> buttons = new HashSet<int>(), buttonsDown = new HashSet<int>(), buttonsUp = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }

        /// <summary>
        /// An axis name that was never set reads 0 here, while Unity throws an ArgumentException
        /// for an axis not set up in its Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetMouseButton(int button) => buttons.Contains(button);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static bool GetMouseButtonUp(int button) => buttonsUp.Contains(button);

        // stand-in only: Down/Up hold for the first frame after the change
        public static void SetKey(KeyCode key, bool down) => Set(keys, keysDown, keysUp, key, down);
        public static void SetMouseButton(int button, bool down) => Set(buttons, buttonsDown, buttonsUp, button, down);
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        public static void SetAxis(string name, float value) => axes[name] = value;

        static void Set<T>(HashSet<T> held, HashSet<T> down, HashSet<T> up, T k, bool on)
        {
            if (on && held.Add(k)) down.Add(k);
            else if (!on && held.Remove(k)) up.Add(k);
        }

        internal static void EndFrame()
        {
            keysDown.Clear(); keysUp.Clear(); buttonsDown.Clear(); buttonsUp.Clear();
        }

        internal static void ResetState()
        {
            EndFrame();
            keys.Clear(); buttons.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
