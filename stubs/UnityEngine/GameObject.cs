// Stands in for Unity: GameObject (components, activation, Find, messages).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_active = true, m_prefab, m_keep;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool prefab)
        {
            m_name = name;
            m_prefab = prefab;
            m_transform = new Transform();
            Attach(m_transform);
            if (!prefab) Player.s_objects.Add(this);
        }

        public Transform transform { get { return m_transform; } }
        public bool activeInHierarchy
        {
            get { return !m_prefab && !m_destroyed && m_active && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (m_active == value) return;
            bool was = activeInHierarchy;
            m_active = value;
            if (was != activeInHierarchy) Player.Activate(this, !was);
        }

        internal void Attach(Component c)
        {
            c.m_gameObject = this;
            m_components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(string className)
        {
            Type t = Player.FindType(className);
            if (t == null) { Debug.LogError("AddComponent: no type " + className); return null; }
            return AddComponent(t);
        }

        public Component AddComponent(Type t)
        {
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            }
            var c = (Component)Activator.CreateInstance(t, true);
            Attach(c);
            if (activeInHierarchy) Player.Wake(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components) if (c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type t)
        {
            foreach (Component c in m_components) if (t.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (Component c in m_components) if (c is T t) l.Add(t);
            return l.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, l, includeInactive);
            return l.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> l, bool all)
        {
            if (!all && !go.m_active) return;
            foreach (Component c in go.m_components) if (c is T t) l.Add(t);
            foreach (Transform ch in go.m_transform.m_children) Collect(ch.m_gameObject, l, all);
        }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool got = activeInHierarchy && Broadcast(this, methodName, parameter);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        static bool Broadcast(GameObject go, string method, object arg)
        {
            if (!go.m_active || go.m_destroyed) return false;
            bool got = Player.Send(go, method, arg);
            foreach (Transform ch in go.m_transform.m_children.ToArray()) got |= Broadcast(ch.m_gameObject, method, arg);
            return got;
        }

        // Finds an active object in the scene by name.
        public static GameObject Find(string name)
        {
            // Only a plain object name is compared here, unlike Unity, whose Find also accepts a
            // path through the hierarchy such as "Parent/Child".
            foreach (GameObject go in Player.s_objects) if (go.m_name == name && go.activeInHierarchy) return go;
            return null;
        }
    }
}
