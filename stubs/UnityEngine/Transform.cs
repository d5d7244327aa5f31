// Stands in for Unity: Transform (parent, children, position; no rotation or scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;

        public Vector3 position
        {
            // World position is just the parent's world position plus localPosition, so a parent
            // at (1,0,0) with a local (2,0,0) gives (3,0,0); Unity would also apply the parent's
            // rotation and scale.
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                if (ReferenceEquals(value, m_parent)) return;
                GameObject go = m_gameObject;
                bool was = go.activeInHierarchy;
                Vector3 world = position;
                if (m_parent != null) m_parent.m_children.RemoveAll(t => ReferenceEquals(t, this));
                m_parent = value;
                if (value != null) value.m_children.Add(this);
                position = world;
                if (was != go.activeInHierarchy) Player.Activate(go, !was);
            }
        }

        public int childCount { get { return m_children.Count; } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }
    }
}
