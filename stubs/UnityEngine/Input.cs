// Stand-in for the Unity engine's input (UnityEngine.Input). There is no device: the start
// program (or a test) feeds keys, buttons, the mouse and touches through the Press/Release/Set
// methods below; a press shows as "down" during the next frame the loop runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<object> held = new HashSet<object>();
        private static HashSet<object> pendingDown = new HashSet<object>(), pendingUp = new HashSet<object>();
        private static HashSet<object> down = new HashSet<object>(), up = new HashSet<object>();
        private static readonly Dictionary<string, KeyCode> buttonKeys = new Dictionary<string, KeyCode>
            { ["Cancel"] = KeyCode.Escape, ["Submit"] = KeyCode.Return, ["Jump"] = KeyCode.Space, ["Fire1"] = KeyCode.Mouse0 };

        public static Vector3 mousePosition { get; set; }
        public static bool mousePresent { get; set; } = true;
        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>Feeds a key press (held from then on).</summary>
        public static void PressKey(KeyCode key) => Press(key);
        public static void ReleaseKey(KeyCode key) => Release(key);
        /// <summary>Feeds a virtual button press such as "Cancel" (held from then on).</summary>
        public static void PressButton(string name) => Press(name);
        public static void ReleaseButton(string name) => Release(name);
        public static void PressMouseButton(int button) => Press(KeyCode.Mouse0 + button);
        public static void ReleaseMouseButton(int button) => Release(KeyCode.Mouse0 + button);
        /// <summary>Sets the touches seen from now on (none when called without arguments).</summary>
        public static void SetTouches(params Touch[] current) => touches = current ?? new Touch[0];

        private static void Press(object k) { lock (held) if (held.Add(k)) pendingDown.Add(k); }
        private static void Release(object k) { lock (held) if (held.Remove(k)) pendingUp.Add(k); }

        /// <summary>Called by the loop at the start of each frame.</summary>
        internal static void NewFrame()
        {
            lock (held)
            {
                down = pendingDown; up = pendingUp;
                pendingDown = new HashSet<object>(); pendingUp = new HashSet<object>();
            }
        }

        private static bool In(HashSet<object> set, object k) { lock (held) return set.Contains(k); }
        private static bool Button(HashSet<object> set, string name) => In(set, name) || buttonKeys.TryGetValue(name, out var k) && In(set, k);

        public static bool GetKey(KeyCode key) => In(held, key);
        public static bool GetKeyDown(KeyCode key) => In(down, key);
        public static bool GetKeyUp(KeyCode key) => In(up, key);
        public static bool GetButton(string buttonName) => Button(held, buttonName);
        public static bool GetButtonDown(string buttonName) => Button(down, buttonName);
        public static bool GetButtonUp(string buttonName) => Button(up, buttonName);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The keys the game asks for; mouse button n is Mouse0 + n (so Mouse0 comes last).</summary>
    public enum KeyCode { None, Return, Escape, Space, O, Keypad0, KeypadEnter, Mouse0 }
}
