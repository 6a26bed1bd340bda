// Stand-in for Unity's Transform and RectTransform (headless engine stand-in): hierarchy, positions and sizes, no rotation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent { get { return m_parent; } set { SetParent(value); } }
        public Transform root { get { return m_parent == null ? this : m_parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? localScale : Mul(m_parent.lossyScale, localScale); }
        }
        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + Mul(m_parent.lossyScale, localPosition); }
            set { localPosition = m_parent == null ? value : Div(value - m_parent.position, m_parent.lossyScale); }
        }

        static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        static Vector3 Div(Vector3 a, Vector3 b) { return new Vector3(Div(a.x, b.x), Div(a.y, b.y), Div(a.z, b.z)); }
        public Vector3 InverseTransformVector(Vector3 v) { return Div(v, lossyScale); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            if (m_parent != null) m_parent.children.Remove(this); else Engine.roots.Remove(gameObject);
            m_parent = p;
            if (p != null) p.children.Add(this); else if (!destroyed) Engine.roots.Add(gameObject);
            if (worldPositionStays)
            {
                localScale = p == null ? scale : Div(scale, p.lossyScale);
                position = pos;
            }
            Engine.Refresh(gameObject);
        }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetSiblingIndex(int index)
        {
            // A root is left in place, while Unity reorders root objects within the scene.
            if (m_parent == null) return;
            m_parent.children.Remove(this);
            m_parent.children.Insert(Mathf.Min(index, m_parent.children.Count), this);
        }

        public bool IsChildOf(Transform p) { return this == p || m_parent != null && m_parent.IsChildOf(p); }

        /// <summary>
        /// Matches direct children by exact name only, while Unity's Find also follows paths
        /// separated by '/'.
        /// </summary>
        public Transform Find(string n)
        {
            foreach (var c in children) if (c.name == n) return c;
            return null;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// Equals localPosition here, while in Unity it depends on the anchors and pivot.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
        public Rect rect { get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); } }
    }
}
