// Stands in for Unity: Component, Behaviour and MonoBehaviour (coroutines; messages are found by reflection).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awake;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject?.m_transform; } }
        /// <summary>
        /// When no Renderer is attached, this stub adds one and returns it, unlike Unity, whose
        /// renderer property gives null in that case.
        /// </summary>
        public Renderer renderer { get { return GetComponent<Renderer>() ?? m_gameObject.AddComponent<Renderer>(); } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public class Behaviour : Component
    {
        internal bool m_enabled = true;

        public bool enabled
        {
            get { return m_enabled; }
            set
            {
                if (m_enabled == value) return;
                m_enabled = value;
                if (m_awake && !m_destroyed && m_gameObject.activeInHierarchy) Player.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    // Declares none of Unity's messages: the game's own classes declare them.
    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;
        internal int m_guiDepth, m_guiId;

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = Player.Method(GetType(), methodName, value != null);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
            var routine = Player.Invoke(m, this, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator;
            return routine == null ? null : Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Player.s_routines) if (ReferenceEquals(c.m_owner, this) && c.m_name == methodName) c.m_done = true;
        }

    }
}
