// Part of the plain stand-in of the Unity engine: Object.Instantiate (hierarchy copy with Unity's serialization rules).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>A root copy of the object's hierarchy at the original's world position, woken; else a field copy (a ScriptableObject).</summary>
        internal static Object Instantiate(Object original)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is GameObject || original is Component)
            {
                GameObject source = original as GameObject ?? ((Component)original).gameObject;
                Dictionary<Object, Object> map = new Dictionary<Object, Object>();
                GameObject clone = CloneTree(source, true, map);
                clone.name = source.name + "(Clone)";
                CopyComponentFields(map);

                Engine.AddRoot(clone);
                clone._transform.position = source._transform.position;
                clone._transform.rotation = source._transform.rotation;

                foreach (GameObject go in clone.Walk(true))
                    foreach (Component c in go._components)
                        if (c is MonoBehaviour mb) Engine.Register(mb);
                if (clone.activeInHierarchy) Lifecycle.ActivateTree(clone);
                return map[original];
            }
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object> { { original, copy } }, 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject so) Lifecycle.CallScriptableObjectStart(so);
            return copy;
        }

        /// <summary>
        /// Builds a copy of the tree (objects, transforms, components constructed fresh); fields are
        /// copied afterwards by CopyComponentFields. Nothing is registered or woken.
        /// </summary>
        internal static GameObject CloneTree(GameObject source, bool inScene, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, inScene, source._transform is RectTransform);
            copy._activeSelf = source._activeSelf;
            copy.layer = source.layer;
            copy._transform.CopyLocalFrom(source._transform);
            map[source] = copy;
            map[source._transform] = copy._transform;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = copy;
                copy._components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in source._transform._children)
            {
                if (child._destroyed) continue;
                GameObject childCopy = CloneTree(child._gameObject, inScene, map);
                childCopy._transform._parent = copy._transform;
                copy._transform._children.Add(childCopy._transform);
            }
            return copy;
        }

        internal static void CopyComponentFields(Dictionary<Object, Object> map)
        {
            foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
        }

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, readonly, const or [NonSerialized], of a serializable type.</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] result;
            if (_fields.TryGetValue(type, out result)) return result;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
#pragma warning disable SYSLIB0050
                    if (f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
#pragma warning restore SYSLIB0050
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableType(f.FieldType, 0)) continue;
                    list.Add(f);
                }
            }
            result = list.ToArray();
            _fields[type] = result;
            return result;
        }

        internal static bool IsSerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializableType(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializableType(t.GetGenericArguments()[0], 1);
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            // Any non-System struct counts as serialized here, even one without [Serializable];
            // Unity serializes only structs marked [Serializable] and its own built-in ones such
            // as Vector3.
            if (t.IsValueType) return true;
            if (t.IsAbstract || t.IsGenericTypeDefinition) return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
                f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
        }

        /// <summary>References into the copied hierarchy point at the copy; arrays, lists and [Serializable] classes are copied deep.</summary>
        static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            // A null array, list or [Serializable] class field stays null in the copy here;
            // Unity's serializer has no null for these and gives the clone an empty one.
            if (value == null) return null;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsValueType || value is string) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CloneValue(item, map, depth));
                return copy;
            }
            if (depth > 8) return null;
            object result = NewInstance(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        internal static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
        }
    }
}
