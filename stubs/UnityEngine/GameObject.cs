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
        string _tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true, false)
        {
            Engine.AddRoot(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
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

        public int layer { get { return _layer; } set { _layer = value; } }
        public string tag { get { return _tag; } set { _tag = value; } }
        public bool isStatic { get; set; }
        public bool CompareTag(string tag) { return _tag == tag; }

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
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return AddComponentInternal(componentType, true);
        }

        internal Component AddComponentInternal(Type componentType, bool lifecycle)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponentInternal(t, lifecycle);
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(_transform)) return _transform;
                return ReplaceTransform(componentType);
            }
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

        Transform ReplaceTransform(Type type)
        {
            Transform old = _transform;
            Transform t = (Transform)Activator.CreateInstance(type, true);
            t._gameObject = this;
            t.CopyLocalFrom(old);
            t._parent = old._parent;
            t._children.AddRange(old._children);
            foreach (Transform child in t._children) child._parent = t;
            if ((object)old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = t;
            _components[_components.IndexOf(old)] = t;
            _transform = t;
            old._destroyed = true;
            return t;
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

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in _components)
                if (c is T t && !c._destroyed) result.Add(t);
            return result.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> result = new List<Component>();
            foreach (Component c in _components)
                if (type.IsInstanceOfType(c) && !c._destroyed) result.Add(c);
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

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Walk(includeInactive, true))
            {
                Component c = go.GetComponent(type);
                if ((object)c != null) return c;
            }
            return null;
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

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            result.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; (object)t != null; t = t._parent)
            {
                if (!t._gameObject.ActiveChain) continue;
                T c = t._gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            for (Transform t = _transform; (object)t != null; t = t._parent)
            {
                if (!includeInactive && !t._gameObject.ActiveChain) continue;
                result.AddRange(t._gameObject.GetComponents<T>());
            }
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

        public void SendMessage(string methodName) { SendMessage(methodName, null); }

        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in _components.ToArray())
                if (c is MonoBehaviour mb) Lifecycle.CallMessage(mb, methodName, value);
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null); }

        public void BroadcastMessage(string methodName, object value)
        {
            foreach (GameObject go in new List<GameObject>(Walk(false))) go.SendMessage(methodName, value);
        }

        /// <summary>
        /// The first active object in the scene with that name; a name with '/' is a path from a
        /// root (leading '/') or from any object.
        /// </summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool rooted = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects(false))
            {
                if (go.name != parts[parts.Length - 1]) continue;
                Transform t = go._transform;
                bool ok = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t._parent;
                    if ((object)t == null || t._gameObject.name != parts[i]) { ok = false; break; }
                }
                if (ok && rooted && (object)t._parent != null) ok = false;
                if (ok) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            foreach (GameObject go in Engine.SceneObjects(false))
                if (go._tag == tag) return go;
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> result = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects(false))
                if (go._tag == tag) result.Add(go);
            return result.ToArray();
        }
    }
}
