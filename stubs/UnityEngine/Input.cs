// Part of the plain stand-in of the Unity engine: Input (what the host set for the frame), KeyCode, Touch.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The keys that the game reads or the host presses (Unity's values).</summary>
    public enum KeyCode
    {
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftAlt = 308,
        Mouse0 = 323,
        Mouse1 = 324
    }

    public enum TouchPhase
    {
        Began,
        Ended
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public TouchPhase phase { get; }
    }

    /// <summary>
    /// The input of the current frame, as the host set it through Engine: a key or button is "down"
    /// only in the frame it was pressed, held until released, "up" in the frame it was released.
    /// There are no touches and no scroll wheel.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> _pending = new List<KeyValuePair<KeyCode, bool>>();
        internal static Vector3 _mousePosition;

        internal static void Reset()
        {
            _held.Clear();
            _down.Clear();
            _up.Clear();
            _pending.Clear();
            _mousePosition = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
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
        }

        internal static void EndFrame()
        {
            _down.Clear();
            _up.Clear();
        }

        public static bool GetKey(KeyCode key) { return _held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

        public static bool GetMouseButton(int button) { return _held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return _up.Contains(KeyCode.Mouse0 + button); }

        /// <summary>Screen pixels, (0,0) bottom left.</summary>
        public static Vector3 mousePosition { get { return _mousePosition; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }

        public static int touchCount { get { return 0; } }
        public static Touch GetTouch(int index) { throw new System.ArgumentException("Index out of bounds."); }

        /// <summary>Only the "Jump" button (Space) is set up.</summary>
        public static bool GetButtonDown(string buttonName)
        {
            if (buttonName != "Jump") throw new System.ArgumentException("Input Button " + buttonName + " is not setup.");
            return GetKeyDown(KeyCode.Space);
        }
    }
}
