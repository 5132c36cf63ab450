// Part of the plain stand-in of the Unity engine: UnityEngine.Events (UnityAction, UnityEvent with runtime listeners and prefab-wired calls).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>A call wired in the asset: a method by name on a component of the target object, with an optional int argument.</summary>
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal GameObject m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal bool m_HasArgument;
        [SerializeField] internal int m_IntArgument;

        internal void Invoke()
        {
            if (!Object.IsAlive(m_Target)) return;
            foreach (Component c in m_Target._components)
            {
                if (c._destroyed) continue;
                for (Type t = c.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != m_MethodName || m.IsGenericMethodDefinition) continue;
                        ParameterInfo[] ps = m.GetParameters();
                        if (m_HasArgument ? ps.Length != 1 || ps[0].ParameterType != typeof(int) : ps.Length != 0) continue;
                        m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m_HasArgument ? new object[] { m_IntArgument } : null, null);
                        return;
                    }
                }
            }
            Debug.LogWarning("Wired call " + m_MethodName + " not found on " + m_Target.name);
        }
    }

    [Serializable]
    public class UnityEvent
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }

        /// <summary>The wired calls first, then the listeners in the order added.</summary>
        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke();
            foreach (UnityAction a in _calls.ToArray()) a();
        }
    }
}
