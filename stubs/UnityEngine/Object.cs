// Stand-in for Unity's Object (null semantics, Destroy, Instantiate), written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        string m_Name = "";
        [NonSerialized] internal bool m_Destroyed;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { var c = this as Component; return c != null && (object)c.m_GameObject != null ? c.m_GameObject.name : m_Name; }
            set { var c = this as Component; if (c != null && (object)c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
        }

        static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            return xn || yn ? xn && yn : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            return other is Object || other == null ? this == (Object)other : false;
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Runtime.s_Destroys.Add(new KeyValuePair<double, Object>(Runtime.s_Time + t, obj));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Runtime.s_Live)
            {
                if (!go.m_Destroyed && go.activeInHierarchy)
                {
                    foreach (var c in go.m_Components)
                    {
                        if (c is T)
                        {
                            return (T)(Object)c;
                        }
                    }
                }
            }
            return null;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            return (T)Clone(original, parent, instantiateInWorldSpace, false, Vector3.zero, Quaternion.identity);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, bool placed, Vector3 position, Quaternion rotation)
        {
            if (IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (source == null)
            {
                // A copy that is not a GameObject or Component is shallow, so its arrays, lists
                // and other reference fields stay shared with the original. Unity copies the
                // serialized data of such an object.
                var copy = (Object)original.MemberwiseClone();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(RefComparer.Instance);
            var root = CloneTree(source, map);
            foreach (var pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            root.name = source.name + "(Clone)";
            var t = root.transform;
            if (parent != null)
            {
                t.Link(parent);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (worldStays)
                {
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
            }
            else
            {
                t.localPosition = placed ? position : source.transform.position;
                t.localRotation = placed ? rotation : source.transform.rotation;
            }
            if (parent == null || parent.gameObject.m_Live)
            {
                Runtime.SetLive(t, true);
                Runtime.Wake(root);
            }
            return original is Component ? (Object)map[original] : root;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false, source.transform.GetType());
            go.tag = source.tag;
            go.layer = source.layer;
            go.m_Active = source.m_Active;
            map[source] = go;
            foreach (var c in source.m_Components)
            {
                var clone = c is Transform ? go.transform : go.Attach(c.GetType());
                map[c] = clone;
            }
            foreach (var child in source.transform.m_Children)
            {
                CloneTree(child.gameObject, map).transform.Link(go.transform);
            }
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in Fields(type, type.Assembly == typeof(Object).Assembly))
                {
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        // The fields Unity's serializer keeps: all of an engine type's own state; of a script, the public or
        // [SerializeField] ones of a serializable type.
        static IEnumerable<FieldInfo> Fields(Type type, bool engine)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsNotSerialized && !f.IsInitOnly && (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serialized(f.FieldType))))
                {
                    yield return f;
                }
            }
        }

        // As after deserialisation, a script's serialized strings, arrays, lists and plain serializable objects are never null.
        internal static void FillDefaults(Component c)
        {
            for (var type = c.GetType(); type.Assembly != typeof(Object).Assembly; type = type.BaseType)
            {
                foreach (var f in Fields(type, false))
                {
                    var t = f.FieldType;
                    if (f.GetValue(c) == null && !typeof(Object).IsAssignableFrom(t) && (t.IsArray || t == typeof(string) || t.GetConstructor(Type.EmptyTypes) != null))
                    {
                        f.SetValue(c, t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t));
                    }
                }
            }
        }

        static bool Serialized(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && Serialized(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Serialized(t.GetGenericArguments()[0]);
            }
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.Assembly == typeof(Object).Assembly)
            {
                return t.IsValueType || t == typeof(AnimationCurve) || typeof(Events.UnityEventBase).IsAssignableFrom(t);
            }
            return t.IsSerializable && t.Assembly != typeof(object).Assembly && !t.IsGenericType
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t);
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            object mapped;
            if (value is Object)
            {
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (value is Array)
            {
                var source = (Array)value;
                var copy = Array.CreateInstance(source.GetType().GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(Remap(source.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList && value.GetType().IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in (IList)value)
                {
                    list.Add(Remap(item, map));
                }
                return list;
            }
            // A UnityEvent is replaced by a new empty one, so no listener from the original
            // reaches the clone. Unity copies the event's serialized persistent calls.
            if (value is Events.UnityEventBase)
            {
                return Activator.CreateInstance(value.GetType());
            }
            // Any other value, including an instance of a plain serializable class, is assigned by
            // reference, so the clone and the original share it. Unity copies such objects by
            // value.
            return value;
        }
    }

    internal sealed class RefComparer : IEqualityComparer<object>
    {
        public static readonly RefComparer Instance = new RefComparer();

        public new bool Equals(object x, object y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(object o)
        {
            return RuntimeHelpers.GetHashCode(o);
        }
    }
}
