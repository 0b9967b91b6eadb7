// Stand-in for UnityEngine.Object: names, the destroyed-equals-null comparison, Instantiate (a deep
// copy of objects, components and their serialized fields), Destroy and DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        readonly int _id = ++s_nextId;
        string _name = string.Empty;

        internal bool IsDestroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int GetInstanceID()
        {
            return _id;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other) || (other == null && IsDestroyed);
        }

        public override int GetHashCode()
        {
            return _id;
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn)
                return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original);
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj, false);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.Destroy(obj, true);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.KeepOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineHost.SceneObjects(false).SelectMany(g => g.Components).OfType<T>()
                .Where(c => !(c is Behaviour b) || b.enabled).ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>
    /// Instantiate: copies a hierarchy with its components; the serialized fields (public or
    /// [SerializeField]) are copied, and references into the copied hierarchy point at the copies.
    /// </summary>
    static class Cloner
    {
        public static Object Clone(Object original)
        {
            var go = original as GameObject;
            var component = original as Component;
            if (go == null && component != null)
                go = component.gameObject;
            // A null original also lands here and fails in CloneAsset with a
            // NullReferenceException, where Unity's Instantiate throws an ArgumentException.
            if (go == null)
                return CloneAsset(original);

            var map = new Dictionary<Object, Object>();
            GameObject copy;
            using (EngineHost.Loading())
            {
                copy = CloneTree(go, null, map);
                copy.name = go.name + "(Clone)";
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                        CopyFields(pair.Key, pair.Value, map);
                }
            }
            return component != null ? map[component] : copy;
        }

        static Object CloneAsset(Object original)
        {
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveSilently(source.activeSelf);
            if (parent != null)
                copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (var c in source.Components)
            {
                if (c is Transform)
                    continue;
                map[c] = copy.AddComponentSilently(c.GetType());
                EngineHost.ComponentAdded((Component)map[c]);
            }
            for (int i = 0; i < source.transform.childCount; i++)
                CloneTree(source.transform.GetChild(i).gameObject, copy.transform, map);
            return copy;
        }

        public static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (var type = source.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f))
                        continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), f.FieldType, map, f.GetValue(target)));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(NonSerializedAttribute)))
                return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField));
        }

        static object CopyValue(object value, Type fieldType, Dictionary<Object, Object> map, object current)
        {
            if (value == null)
                return null;
            var obj = value as Object;
            if (obj != null)
            {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            var type = value.GetType();
            // Every value type, string and delegate is copied as is here; Unity serializes neither
            // delegates nor custom structs lacking [Serializable], so its copies keep those
            // fields' initial values instead.
            if (type.IsValueType || value is string || value is Delegate)
                return value;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CopyValue(array.GetValue(i), type.GetElementType(), map, null), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value)
                    list.Add(CopyValue(item, type.GetGenericArguments()[0], map, null));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                var copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return current;
        }
    }
}
