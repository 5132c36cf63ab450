// Part of the plain stand-in of the Unity engine: UnityEngine.Events (UnityAction, UnityEvent with runtime listeners and prefab-wired calls).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public enum PersistentListenerMode
    {
        EventDefined,
        Void,
        Object,
        Int,
        Float,
        String,
        Bool
    }

    /// <summary>A call wired in the asset: a method by name on a component of the target object, with an optional argument.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal PersistentListenerMode m_Mode;
        [SerializeField] internal Object m_ObjectArgument;
        [SerializeField] internal int m_IntArgument;
        [SerializeField] internal float m_FloatArgument;
        [SerializeField] internal string m_StringArgument;
        [SerializeField] internal bool m_BoolArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (!Object.IsAlive(m_Target) || string.IsNullOrEmpty(m_MethodName)) return;
            GameObject go = m_Target as GameObject ?? (m_Target as Component)?.gameObject;
            List<object> candidates = new List<object>();
            if (m_Target is Component) candidates.Add(m_Target);
            if ((object)go != null)
            {
                foreach (Component c in go._components) if (!ReferenceEquals(c, m_Target) && !c._destroyed) candidates.Add(c);
                candidates.Add(go);
            }
            foreach (object target in candidates)
            {
                for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != m_MethodName || m.IsGenericMethodDefinition) continue;
                        object[] args;
                        if (!TryArguments(m.GetParameters(), eventArgs, out args)) continue;
                        m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
                        return;
                    }
                }
            }
            Debug.LogWarning("Wired call " + m_MethodName + " not found on " + m_Target.name);
        }

        bool TryArguments(ParameterInfo[] ps, object[] eventArgs, out object[] args)
        {
            args = null;
            switch (m_Mode)
            {
                case PersistentListenerMode.Void:
                    return ps.Length == 0;
                case PersistentListenerMode.EventDefined:
                    if (ps.Length == 0) return true;
                    if (eventArgs == null || ps.Length != eventArgs.Length) return false;
                    for (int i = 0; i < ps.Length; i++)
                        if (eventArgs[i] != null && !ps[i].ParameterType.IsInstanceOfType(eventArgs[i])) return false;
                    args = eventArgs;
                    return true;
            }
            if (ps.Length != 1) return false;
            object value = Convert(ps[0].ParameterType);
            if (value == null && ps[0].ParameterType.IsValueType) return false;
            args = new[] { value };
            return true;
        }

        object Convert(Type p)
        {
            try
            {
                switch (m_Mode)
                {
                    case PersistentListenerMode.Int:
                        if (p.IsEnum) return Enum.ToObject(p, m_IntArgument);
                        if (p == typeof(string)) return m_IntArgument.ToString();
                        if (p == typeof(bool)) return m_IntArgument != 0;
                        return System.Convert.ChangeType(m_IntArgument, p);
                    case PersistentListenerMode.Float:
                        if (p == typeof(string)) return m_FloatArgument.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        return System.Convert.ChangeType(m_FloatArgument, p);
                    case PersistentListenerMode.String:
                        if (p.IsEnum) return Enum.Parse(p, m_StringArgument, true);
                        if (p == typeof(string)) return m_StringArgument;
                        return System.Convert.ChangeType(m_StringArgument, p, System.Globalization.CultureInfo.InvariantCulture);
                    case PersistentListenerMode.Bool:
                        if (p == typeof(string)) return m_BoolArgument.ToString();
                        return System.Convert.ChangeType(m_BoolArgument, p);
                    case PersistentListenerMode.Object:
                        if ((object)m_ObjectArgument == null || p.IsInstanceOfType(m_ObjectArgument)) return m_ObjectArgument;
                        GameObject go = m_ObjectArgument as GameObject ?? (m_ObjectArgument as Component)?.gameObject;
                        if ((object)go != null && p == typeof(GameObject)) return go;
                        if ((object)go != null && typeof(Component).IsAssignableFrom(p)) return go.GetComponent(p);
                        return null;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].m_MethodName; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].m_Target; }

        public abstract void RemoveAllListeners();

        protected void InvokePersistent(object[] eventArgs)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray()) call.Invoke(eventArgs);
        }

        internal void AddPersistentCall(PersistentCall call) { m_PersistentCalls.Add(call); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void RemoveListener(UnityAction call) { _calls.Remove(call); }
        public override void RemoveAllListeners() { _calls.Clear(); }

        /// <summary>The wired calls first, then the listeners in the order added.</summary>
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in _calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _calls.Remove(call); }
        public override void RemoveAllListeners() { _calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(new object[] { arg0 });
            foreach (UnityAction<T0> a in _calls.ToArray()) a(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        readonly List<UnityAction<T0, T1>> _calls = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) { _calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { _calls.Remove(call); }
        public override void RemoveAllListeners() { _calls.Clear(); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            InvokePersistent(new object[] { arg0, arg1 });
            foreach (UnityAction<T0, T1> a in _calls.ToArray()) a(arg0, arg1);
        }
    }
}
