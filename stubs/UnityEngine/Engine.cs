// Part of the plain stand-in of the Unity engine: the host API (UnityEngine.Engine) and the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// What the host (Play, tests) uses to run the stand-in: start, step frames, set input, find and
    /// press buttons, and describe the UI as text. Everything else is the Unity API.
    /// </summary>
    public static class Engine
    {
        /// <summary>
        /// One frame lasts a little over 1/30 s of unscaled time. As with real frame times, no sum
        /// of frames lands exactly on the half-second thresholds that the scripts compare with.
        /// </summary>
        internal const float FrameInterval = 0.034f;

        internal const int ScreenWidth = 1920;
        internal const int ScreenHeight = 1080;

        internal static double ScaledTime;
        internal static float DeltaTime;
        internal static float TimeScale = 1f;
        internal static bool InFrame;

        static List<GameObject> _roots = new List<GameObject>();
        static List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static List<KeyValuePair<Object, double>> _pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static string PendingScene;

        /// <summary>Frames stepped since Start.</summary>
        public static int FrameCount { get; private set; }

        /// <summary>The folder that Resources.Load reads (Assets/Resources).</summary>
        internal static string ResourcesRoot { get; private set; }

        /// <summary>Error and exception log lines since Start (they are printed too).</summary>
        public static List<string> Errors { get; private set; } = new List<string>();

        /// <summary>Where log lines go; standard output unless the host changes it.</summary>
        public static Action<string> LogWriter = Console.WriteLine;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Resets everything (tears down the scene, clears time, input, caches and errors, seeds Random)
        /// and creates the EventSystem. The data folder is created when missing.
        /// </summary>
        public static void Start(string resourcesRoot, string persistentDataPath, int seed)
        {
            Teardown();
            ResourcesRoot = resourcesRoot;
            Application._persistentDataPath = persistentDataPath ?? "";
            if (!string.IsNullOrEmpty(persistentDataPath)) Directory.CreateDirectory(persistentDataPath);
            Random.Reset(seed);
            FrameCount = 0;
            ScaledTime = 0;
            DeltaTime = 0f;
            TimeScale = 1f;
            QuitRequested = false;
            PendingScene = null;
            Errors = new List<string>();
            Input.Reset();
            Coroutines.Reset();
            AssetLoader.Reset();
            GameObject eventSystem = new GameObject("EventSystem");
            eventSystem._dontDestroyOnLoad = true;
            eventSystem.AddComponent<EventSystem>();
        }

        static void Teardown()
        {
            InFrame = false;
            foreach (GameObject root in _roots.ToArray())
            {
                try
                {
                    DestroyNow(root);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            _roots = new List<GameObject>();
            _behaviours = new List<MonoBehaviour>();
            _pendingDestroy = new List<KeyValuePair<Object, double>>();
            EventSystem._current = null;
        }

        /// <summary>
        /// One frame: input set since the last frame applies, time advances by 1/30 s (scaled), then
        /// Start, Update, coroutines, LateUpdate, due destroys, a pending LoadScene; then the
        /// per-frame input (downs, ups) is cleared.
        /// </summary>
        public static void Step()
        {
            InFrame = true;
            try
            {
                FrameCount++;
                Input.BeginFrame();
                DeltaTime = FrameInterval * TimeScale;
                ScaledTime += DeltaTime;

                _behaviours.RemoveAll(b => !b._registered);
                MonoBehaviour[] snapshot = _behaviours.ToArray();
                foreach (MonoBehaviour mb in snapshot)
                {
                    if (!mb._started && mb._registered && !mb._destroyed && mb.isActiveAndEnabled)
                    {
                        mb._started = true;
                        Lifecycle.Call(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in snapshot)
                {
                    if (mb._started && mb._registered && !mb._destroyed && mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
                }
                Coroutines.Tick();
                foreach (MonoBehaviour mb in snapshot)
                {
                    if (mb._started && mb._registered && !mb._destroyed && mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
                }
                ProcessDestroys();
                if (PendingScene != null)
                {
                    string scene = PendingScene;
                    PendingScene = null;
                    SceneManagement.SceneManager.LoadNow(scene);
                }
            }
            finally
            {
                Input.EndFrame();
                InFrame = false;
            }
        }

        /// <summary>Steps frames until the given unscaled seconds have passed (at least one frame).</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameInterval));
            for (int i = 0; i < frames; i++) Step();
        }

        // Input for the next frame.
        public static void KeyDown(KeyCode key) { Input.Queue(key, true); }
        public static void KeyUp(KeyCode key) { Input.Queue(key, false); }
        public static void MouseDown(int button) { Input.Queue(KeyCode.Mouse0 + button, true); }
        public static void MouseUp(int button) { Input.Queue(KeyCode.Mouse0 + button, false); }

        /// <summary>The pointer over a world point, through Camera.main (screen pixels: 0,0 bottom left; 1920x1080).</summary>
        public static void SetMouseWorldPosition(Vector2 worldPosition)
        {
            Vector3 screen = Camera.WorldToScreen(Camera.main, worldPosition);
            Input._mousePosition = new Vector3(screen.x, screen.y, 0f);
        }

        /// <summary>
        /// An active, interactable Button: by full path, then path ending, then object name, then the
        /// text of its label (case-insensitive at the end). Null when none matches.
        /// </summary>
        static Button FindButton(string nameOrPath)
        {
            List<Button> buttons = new List<Button>();
            foreach (GameObject go in SceneObjects())
                foreach (Button b in go.GetComponents<Button>())
                    if (b.enabled && b.interactable) buttons.Add(b);
            foreach (Button b in buttons) if (b.transform.Path == nameOrPath) return b;
            foreach (Button b in buttons) if (b.transform.Path.EndsWith("/" + nameOrPath)) return b;
            foreach (Button b in buttons) if (b.name == nameOrPath) return b;
            foreach (Button b in buttons)
            {
                Text label = b.GetComponentInChildren<Text>();
                if (label != null && label.text.Trim() == nameOrPath.Trim()) return b;
            }
            foreach (Button b in buttons) if (b.transform.Path.EndsWith("/" + nameOrPath, StringComparison.OrdinalIgnoreCase) || string.Equals(b.name, nameOrPath, StringComparison.OrdinalIgnoreCase)) return b;
            foreach (Button b in buttons)
            {
                Text label = b.GetComponentInChildren<Text>();
                if (label != null && string.Equals(label.text.Trim(), nameOrPath.Trim(), StringComparison.OrdinalIgnoreCase)) return b;
            }
            return null;
        }

        /// <summary>Clicks the button (its onClick: listeners and the calls wired by the prefab). False when not found.</summary>
        public static bool Press(string nameOrPath)
        {
            Button b = FindButton(nameOrPath);
            if (b == null) return false;
            b.Press();
            return true;
        }

        /// <summary>
        /// The UI part of the text picture: one line per active Text with text ("Text path: \"...\"")
        /// and per active interactable Button ("Button path"), in scene order.
        /// </summary>
        public static string Describe()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go._components)
                {
                    if (c is Text t && t.enabled && !string.IsNullOrEmpty(t.text))
                        sb.Append("Text ").Append(go.transform.Path).Append(": \"").Append(t.text.Replace("\n", "\\n")).Append("\"\n");
                    else if (c is Button b && b.enabled && b.interactable)
                        sb.Append("Button ").Append(go.transform.Path).Append('\n');
                }
            }
            return sb.ToString();
        }

        // Scene bookkeeping.

        internal static void AddRoot(GameObject go)
        {
            if (!_roots.Contains(go)) _roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { _roots.Remove(go); }

        internal static List<GameObject> Roots { get { return _roots; } }

        internal static void Register(MonoBehaviour mb)
        {
            if (mb._registered) return;
            mb._registered = true;
            _behaviours.Add(mb);
        }

        /// <summary>Every active scene object, depth first from the roots in order.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject root in _roots.ToArray())
            {
                if (root._destroyed) continue;
                foreach (GameObject go in root.Walk(false)) yield return go;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                foreach (Component c in go._components.ToArray())
                {
                    if (c._destroyed || !type.IsInstanceOfType(c)) continue;
                    yield return c;
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (!Object.IsAlive(obj)) return;
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if ((object)go != null && !go._inScene)
            {
                Debug.LogError("Destroying assets is not permitted: " + obj.name);
                return;
            }
            _pendingDestroy.Add(new KeyValuePair<Object, double>(obj, ScaledTime + Math.Max(0f, t)));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < _pendingDestroy.Count; i++)
                {
                    if (_pendingDestroy[i].Value <= ScaledTime + 1e-6)
                    {
                        due.Add(_pendingDestroy[i].Key);
                        _pendingDestroy.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0) return;
                foreach (Object o in due) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
            else if (obj is Component c) DestroyComponent(c);
            else
            {
                if (obj is ScriptableObject)
                {
                    Lifecycle.Call(obj, "OnDisable");
                    Lifecycle.Call(obj, "OnDestroy");
                }
                obj._destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Lifecycle.DeactivateTree(go);
            List<GameObject> all = new List<GameObject>(go.Walk(true));
            foreach (GameObject o in all)
            {
                foreach (Component c in o._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                        if (mb._awoken && !mb._destroyed)
                        {
                            mb._awoken = false;
                            Lifecycle.Call(mb, "OnDestroy");
                        }
                    }
                }
            }
            Transform parent = go._transform._parent;
            if ((object)parent != null) parent._children.Remove(go._transform);
            else RemoveRoot(go);
            foreach (GameObject o in all)
            {
                o._destroyed = true;
                foreach (Component c in o._components)
                {
                    c._destroyed = true;
                    if (c is MonoBehaviour mb) mb._registered = false;
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Lifecycle.Deactivate(mb);
                if (mb._awoken)
                {
                    mb._awoken = false;
                    Lifecycle.Call(mb, "OnDestroy");
                }
                mb._registered = false;
            }
            c._gameObject._components.Remove(c);
            c._destroyed = true;
        }
    }
}
