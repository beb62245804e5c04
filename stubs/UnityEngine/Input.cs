// Stand-in for UnityEngine's input manager: the host sets buttons, axes, keys and the mouse; scripts read them.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Space = 32,
        LeftShift = 304
    }

    // Held state is what the host set; "Down" is true only in the frame where the press is new.
    public static class Input
    {
        static readonly HashSet<string> buttons = new HashSet<string>(), buttonsBefore = new HashSet<string>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysBefore = new HashSet<KeyCode>();
        static readonly HashSet<int> mouseButtons = new HashSet<int>(), mouseButtonsBefore = new HashSet<int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static void SetButton(string name, bool down) => Set(buttons, name, down);
        public static void SetKey(KeyCode key, bool down) => Set(keys, key, down);
        public static void SetMouseButton(int button, bool down) => Set(mouseButtons, button, down);
        public static void SetAxis(string name, float value) => axes[name] = value;

        static void Set<T>(HashSet<T> held, T item, bool down)
        {
            if (down) held.Add(item); else held.Remove(item);
        }

        /// <summary>
        /// Unknown names give false, where Unity throws ArgumentException.
        /// </summary>
        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName) && !buttonsBefore.Contains(buttonName);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !keysBefore.Contains(key);
        public static bool GetMouseButtonDown(int button) => mouseButtons.Contains(button) && !mouseButtonsBefore.Contains(button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0f;
        /// <summary>
        /// Returns GetAxis unchanged, so unknown axes give 0 where Unity throws, and there is no
        /// difference between the two, though Unity smooths keyboard input in GetAxis but not in
        /// GetAxisRaw.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        internal static void EndFrame()
        {
            buttonsBefore.Clear(); buttonsBefore.UnionWith(buttons);
            keysBefore.Clear(); keysBefore.UnionWith(keys);
            mouseButtonsBefore.Clear(); mouseButtonsBefore.UnionWith(mouseButtons);
        }
    }
}
