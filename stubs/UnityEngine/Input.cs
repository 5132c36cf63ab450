// Part of the plain stand-in of the Unity engine: Input (what the host set for the frame), KeyCode, Touch.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Clear = 12,
        Return = 13,
        Pause = 19,
        Escape = 27,
        Space = 32,
        Quote = 39,
        Comma = 44,
        Minus = 45,
        Period = 46,
        Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59,
        Equals = 61,
        LeftBracket = 91,
        Backslash = 92,
        RightBracket = 93,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266,
        KeypadDivide = 267,
        KeypadMultiply = 268,
        KeypadMinus = 269,
        KeypadPlus = 270,
        KeypadEnter = 271,
        KeypadEquals = 272,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Insert = 277,
        Home = 278,
        End = 279,
        PageUp = 280,
        PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    /// <summary>
    /// The input of the current frame, as the host set it through Engine: a key or button is "down"
    /// only in the frame it was pressed, held until released, "up" in the frame it was released.
    /// There are no touches.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> _pending = new List<KeyValuePair<KeyCode, bool>>();
        internal static Vector3 _mousePosition;
        internal static float _pendingScroll;
        static float _scroll;

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _pending.Clear();
            _mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            _pendingScroll = 0f;
            _scroll = 0f;
        }

        internal static void Queue(KeyCode key, bool down) { _pending.Add(new KeyValuePair<KeyCode, bool>(key, down)); }

        internal static void BeginFrame()
        {
            _down.Clear();
            _up.Clear();
            foreach (KeyValuePair<KeyCode, bool> e in _pending)
            {
                if (e.Value)
                {
                    if (_held.Add(e.Key)) _down.Add(e.Key);
                }
                else if (_held.Remove(e.Key))
                {
                    _up.Add(e.Key);
                }
            }
            _pending.Clear();
            _scroll = _pendingScroll;
            _pendingScroll = 0f;
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
            _scroll = 0f;
        }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        public static bool GetKey(string name) { KeyCode k; return TryKey(name, out k) && GetKey(k); }
        public static bool GetKeyDown(string name) { KeyCode k; return TryKey(name, out k) && GetKeyDown(k); }
        public static bool GetKeyUp(string name) { KeyCode k; return TryKey(name, out k) && GetKeyUp(k); }

        static bool TryKey(string name, out KeyCode key)
        {
            switch (name)
            {
                case "space": key = KeyCode.Space; return true;
                case "escape": key = KeyCode.Escape; return true;
                case "return": key = KeyCode.Return; return true;
                case "up": key = KeyCode.UpArrow; return true;
                case "down": key = KeyCode.DownArrow; return true;
                case "left": key = KeyCode.LeftArrow; return true;
                case "right": key = KeyCode.RightArrow; return true;
            }
            return System.Enum.TryParse(name, true, out key);
        }

        public static bool GetMouseButton(int button) { return _held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return _up.Contains(KeyCode.Mouse0 + button); }

        /// <summary>Screen pixels, (0,0) bottom left.</summary>
        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static Vector2 mouseScrollDelta { get { return new Vector2(0f, _scroll); } }
        public static bool mousePresent { get { return true; } }

        public static int touchCount { get { return 0; } }
        public static bool touchSupported { get { return false; } }
        public static bool multiTouchEnabled { get; set; }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        public static bool anyKey { get { return _held.Count > 0; } }
        public static bool anyKeyDown { get { return _down.Count > 0; } }

        static KeyCode[] ButtonKeys(string buttonName)
        {
            switch (buttonName)
            {
                case "Jump": return new[] { KeyCode.Space };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter };
                case "Cancel": return new[] { KeyCode.Escape };
                case "Fire1": return new[] { KeyCode.LeftControl, KeyCode.Mouse0 };
                case "Fire2": return new[] { KeyCode.LeftAlt, KeyCode.Mouse1 };
                case "Fire3": return new[] { KeyCode.LeftShift, KeyCode.Mouse2 };
                default: throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
            }
        }

        public static bool GetButton(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKey(k)) return true; return false; }
        public static bool GetButtonDown(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyDown(k)) return true; return false; }
        public static bool GetButtonUp(string buttonName) { foreach (KeyCode k in ButtonKeys(buttonName)) if (GetKeyUp(k)) return true; return false; }

        public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }

        public static float GetAxisRaw(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse ScrollWheel": return _scroll * 0.1f;
                case "Mouse X":
                case "Mouse Y": return 0f;
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }
    }
}
