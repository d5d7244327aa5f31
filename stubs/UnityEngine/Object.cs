// Stands in for Unity: UnityEngine.Object (names, null-on-destroy, Instantiate, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal string m_name = "";
        internal bool m_destroyed;

        public string name
        {
            get { return this is Component c && c.m_gameObject != null ? c.m_gameObject.m_name : m_name; }
            set { if (this is Component c && c.m_gameObject != null) c.m_gameObject.m_name = value; else m_name = value; }
        }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool Dead(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public static bool operator ==(Object a, Object b) { bool da = Dead(a), db = Dead(b); return da || db ? da && db : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && Dead(this); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        // Destroy takes effect at the end of the frame (after t seconds if given).
        public static void Destroy(Object obj, float t = 0f) { if (!ReferenceEquals(obj, null)) Player.s_doomed.Add((obj, Time.time + t)); }
        public static void DestroyObject(Object obj, float t = 0f) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (go != null) go.m_transform.root.m_gameObject.m_keep = true;
        }

        // The active objects of a type: components of active objects (for GameObject, the active objects).
        public static Object[] FindObjectsOfType(Type type)
        {
            var l = new List<Object>();
            foreach (GameObject go in Player.s_objects)
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) l.Add(go);
                foreach (Component c in go.m_components) if (type.IsInstanceOfType(c)) l.Add(c);
            }
            return l.ToArray();
        }

        /// <summary>
        /// A null original throws a NullReferenceException at GetType below, unlike Unity, which
        /// throws an ArgumentException saying the object to instantiate is null.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject ?? (original as Component)?.m_gameObject;
            if (src != null)
            {
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                GameObject clone = CloneTree(src, map);
                clone.m_name = src.m_name + "(Clone)";
                foreach (var pair in map)
                {
                    if (pair.Key is Component c)
                    {
                        CopyFields(c, pair.Value, map, 0, true);
                        if (c is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
                    }
                }
                if (clone.activeInHierarchy) Player.Activate(clone, true);
                return (Object)map[original];
            }
            var copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, null, 0, true);
            copy.m_name = original.m_name + "(Clone)";
            if (copy is ScriptableObject) { Player.Call(copy, "Awake"); Player.Call(copy, "OnEnable"); }
            return copy;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.m_name);
            go.m_active = src.m_active;
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            foreach (Component c in src.m_components)
            {
                if (c is Transform) continue;
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.m_transform.m_children)
            {
                GameObject cg = CloneTree(child.m_gameObject, map);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        // Copies the fields Unity would serialize (public or [SerializeField]); lists, arrays and [Serializable]
        // objects are copied deeply; references into the cloned hierarchy point at the clone's parts.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth, bool serializedOnly)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (serializedOnly && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, depth));
                }
            }
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out object m) ? m : o;
            Type t = v.GetType();
            if (depth > 7 || t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; ++i) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var r = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) r.Add(Copy(x, map, depth + 1));
                return r;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false))
            {
                object r = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, r, map, depth + 1, false);
                return r;
            }
            // Other objects, such as dictionaries, are shared by reference between original and
            // clone in this stub. Unity does not serialize them, so its clone keeps what its own
            // constructor or field initializer set.
            return v;
        }
    }
}
