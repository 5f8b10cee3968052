// Stand-in for Unity's Instantiate (no Unity on .NET): clones a whole hierarchy with its components,
// copies what Unity serializes (all state of the stand-in's own components; public and [SerializeField]
// fields of the game's) and points references inside the clone at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly HashSet<Type> links = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Transform), typeof(RectTransform), typeof(MonoBehaviour), typeof(GameObject) };

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Tuple<Vector3, Quaternion> pose, bool keepName = false)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) return CloneAsset(original);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            bool asset = EngineLoop.buildingAsset;
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            copy.name = keepName ? source.name : source.name + "(Clone)";
            if (pose != null)
            {
                copy.transform.SetParent(parent, false);
                copy.transform.position = pose.Item1;
                copy.transform.rotation = pose.Item2;
            }
            else copy.transform.SetParent(parent, worldSpace);
            if (!asset) EngineLoop.AwakeClone(copy);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.activeSelfState = source.activeSelfState;
            map[source] = copy;
            copy.transform.CopyFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.isDestroyed) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields)) f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && !links.Contains(t); t = t.BaseType)
            {
                bool own = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (own && f.GetValue(source) is Events.UnityEvent e && f.GetValue(target) is Events.UnityEvent copy)
                    {
                        foreach (KeyValuePair<Component, string> call in e.persistent)
                            copy.persistent.Add(new KeyValuePair<Component, string>((Component)Copy(call.Key, map, own, 0), call.Value));
                        continue;
                    }
                    if (f.IsInitOnly || (!own && !Serialized(f))) continue;
                    object value = f.GetValue(source);
                    if (!own && !SerializableValue(f.FieldType)) continue;
                    f.SetValue(target, Copy(value, map, own, 0));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static bool SerializableValue(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return SerializableValue(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return SerializableValue(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type)) return false;
            return type.Assembly == engine || type.IsDefined(typeof(SerializableAttribute), false);
        }

        static object Copy(object value, Dictionary<object, object> map, bool own, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is Delegate) return value;
            // A UnityEvent held in a game script's field comes back empty, with no persistent
            // listeners. Unity's Instantiate copies those listeners and points any targets inside
            // the cloned hierarchy at their copies.
            if (type.Namespace == "UnityEngine.Events" && type.Assembly == engine) return Activator.CreateInstance(type);
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, own, depth + 1), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Copy(item, map, own, depth + 1));
                return list;
            }
            if (type.IsValueType || own || depth > 6 || type.Assembly == engine) return value;
            object clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map);
            return clone;
        }
    }
}
