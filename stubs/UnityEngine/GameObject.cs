// Part of the plain stand-in of the Unity engine: GameObject (components, activation, search).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        internal bool _dontDestroyOnLoad;
        internal Transform _transform;
        int _layer;

        public GameObject(string name) : this(name, true, false)
        {
            Engine.AddRoot(this);
        }

        internal GameObject(string name, bool inScene, bool rectTransform)
        {
            this.name = name;
            _inScene = inScene;
            _transform = rectTransform ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        /// <summary>Active itself and every parent, and part of the scene (prefab templates are never active).</summary>
        public bool activeInHierarchy { get { return _inScene && ActiveChain; } }

        internal bool ActiveChain
        {
            get
            {
                for (Transform t = _transform; (object)t != null; t = t._parent)
                    if (!t._gameObject._activeSelf) return false;
                return true;
            }
        }

        /// <summary>
        /// Any int is stored here, including the -1 that an unknown layer name gives; Unity accepts
        /// only 0 to 31 and reports an error for anything else.
        /// </summary>
        public int layer { get { return _layer; } set { _layer = value; } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            bool now = activeInHierarchy;
            if (was == now) return;
            if (now) Lifecycle.ActivateTree(this);
            else Lifecycle.DeactivateTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            // Nothing here stops a second copy of a [DisallowMultipleComponent] type; Unity's
            // AddComponent refuses it and returns null.
            return (T)AddComponentInternal(typeof(T), true);
        }

        internal Component AddComponentInternal(Type componentType, bool lifecycle)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponentInternal(req.m_Type0, lifecycle);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (lifecycle && _inScene)
            {
                if (c is MonoBehaviour mb)
                {
                    Engine.Register(mb);
                    if (activeInHierarchy) Lifecycle.Activate(mb);
                }
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
                if (c is T t && !c._destroyed) return t;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in _components)
                if (c is T t && !c._destroyed) result.Add(t);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Walk(includeInactive, true))
            {
                T t = go.GetComponent<T>();
                if (t != null) return t;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            foreach (GameObject go in Walk(includeInactive, true))
                foreach (Component c in go._components)
                    if (c is T t && !c._destroyed) result.Add(t);
            return result.ToArray();
        }

        /// <summary>This object and its descendants, depth first; inactive branches skipped unless asked.</summary>
        /// <summary>With searchRoot the start object is searched whatever its own active state.</summary>
        internal IEnumerable<GameObject> Walk(bool includeInactive, bool searchRoot = false)
        {
            if (!includeInactive && !searchRoot && !ActiveChain) yield break;
            Stack<Transform> stack = new Stack<Transform>();
            stack.Push(_transform);
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                GameObject go = t._gameObject;
                if (go._destroyed) continue;
                if (!includeInactive && !go._activeSelf && !(searchRoot && go == this)) continue;
                yield return go;
                for (int i = t._children.Count - 1; i >= 0; i--) stack.Push(t._children[i]);
            }
        }

        /// <summary>The first active object in the scene with that name; a name with '/' is a path ending there.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            // A leading '/' makes the first part empty, and that part must then match a further
            // parent's name, so a root object is not found this way; in Unity a leading '/' asks
            // for a root object.
            string[] parts = name.Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1]) continue;
                Transform t = go._transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t._parent;
                    if ((object)t == null || t._gameObject.name != parts[i]) { ok = false; break; }
                }
                if (ok) return go;
            }
            return null;
        }
    }
}
