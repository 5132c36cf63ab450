// Part of the plain stand-in of the Unity engine: Object (null rules, Instantiate, Destroy, Find) and ScriptableObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name = "";

        public virtual string name
        {
            get { return _name; }
            set { _name = value ?? ""; }
        }

        internal static bool IsAlive(Object o) { return (object)o != null && !o._destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null;
            bool yNull = (object)y == null;
            if (xNull && yNull) return true;
            if (yNull) return x._destroyed;
            if (xNull) return y._destroyed;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return IsAlive(exists); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original);
        }

        /// <summary>Destroys the object at the end of the current frame.</summary>
        public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0f); }

        /// <summary>Destroys the object once t seconds of scaled time have passed (at a frame end).</summary>
        public static void Destroy(Object obj, float t) { Engine.ScheduleDestroy(obj, t); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (Object o in Engine.FindObjects(typeof(T))) return (T)o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T))) result.Add((T)o);
            return result.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
    }
}
