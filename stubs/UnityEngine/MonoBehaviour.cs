// Part of the plain stand-in of the Unity engine: MonoBehaviour and its lifecycle (Awake, OnEnable, Start, Update, OnDisable, OnDestroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _enableCalled;
        internal bool _started;
        internal bool _registered;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!Object.IsAlive(this) || (object)_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Lifecycle.FindMethod(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) Coroutines.Stop(routine);
        }

        public void StopAllCoroutines() { Coroutines.StopAll(this); }
    }

    /// <summary>Calls the lifecycle methods, found by reflection like Unity's messages (any access, inherited).</summary>
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most derived parameterless instance method of that name.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = (type, name);
            MethodInfo found;
            if (_methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == 0 && !m.IsGenericMethodDefinition) { found = m; break; }
                }
                if (found != null) break;
            }
            _methods[key] = found;
            return found;
        }

        /// <summary>Calls a parameterless message; exceptions are logged, as Unity does.</summary>
        internal static void Call(Object target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return;
            try
            {
                m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Awake once, then OnEnable if the component is enabled and its object active.</summary>
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb._gameObject.activeInHierarchy) return;
            if (!mb._awoken)
            {
                mb._awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb._enableCalled && !mb._destroyed && mb._gameObject.activeInHierarchy)
            {
                mb._enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Deactivate(MonoBehaviour mb)
        {
            if (!mb._enableCalled) return;
            mb._enableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if ((object)mb._gameObject == null || !mb._gameObject.activeInHierarchy || !mb._registered) return;
            if (mb.enabled) Activate(mb);
            else Deactivate(mb);
        }

        /// <summary>Runs Awake/OnEnable on every component of the now active objects under go, parents first.</summary>
        internal static void ActivateTree(GameObject go)
        {
            foreach (GameObject o in new List<GameObject>(go.Walk(false)))
            {
                foreach (Component c in o._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._registered && o.activeInHierarchy) Activate(mb);
                }
            }
        }

        /// <summary>Runs OnDisable on every component under go that had been enabled, and stops their coroutines.</summary>
        internal static void DeactivateTree(GameObject go)
        {
            List<GameObject> objects = new List<GameObject>();
            CollectActiveChain(go, objects);
            foreach (GameObject o in objects)
            {
                foreach (Component c in o._components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                        Deactivate(mb);
                    }
                }
            }
        }

        static void CollectActiveChain(GameObject go, List<GameObject> result)
        {
            result.Add(go);
            foreach (Transform child in go._transform._children)
                if (child._gameObject._activeSelf) CollectActiveChain(child._gameObject, result);
        }

        internal static void CallScriptableObjectStart(ScriptableObject so)
        {
            Call(so, "Awake");
            Call(so, "OnEnable");
        }
    }
}
