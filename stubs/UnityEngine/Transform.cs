// Stand-in for Unity's UnityEngine.Transform: the hierarchy (parent, ordered children, Find by path)
// and local position/rotation/scale, with world values computed through the parents.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Space also has World = 0; only Self exists here, so every rotation in this stub is
    /// about local axes.
    /// </summary>
    public enum Space
    {
        Self = 1,
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_parent != null) t = t.m_parent;
                return t;
            }
        }

        public int childCount => m_children.Count;

        public Transform GetChild(int index) => m_children[index];

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_parent) return;
            for (Transform t = parent; t != null; t = t.m_parent)
            {
                if (t == this)
                {
                    Debug.LogError("Can't make a Transform a child of itself or of its own children.");
                    return;
                }
            }
            bool wasActive = m_gameObject.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            Engine.SceneData oldScene = m_gameObject.RootScene;

            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = parent;
            if (parent != null) parent.m_children.Add(this);
            else m_gameObject.m_scene = oldScene;

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
            }
            Engine.HierarchyChanged(m_gameObject, wasActive);
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetSiblingIndex(int index)
        {
            // On a root object this does nothing, whereas Unity reorders a root object among its
            // scene's root objects.
            if (m_parent == null) return;
            List<Transform> siblings = m_parent.m_children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
        }

        /// <summary>A child by name, or a descendant by path ("a/b/c"); inactive ones included.</summary>
        public Transform Find(string n)
        {
            if (n == null) return null;
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.m_children)
                {
                    if (!child.m_destroyed && child.m_gameObject.m_name == part) { next = child; break; }
                }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();

        // ---- local values ----

        public Vector3 localPosition
        {
            get => m_localPosition;
            set => m_localPosition = value;
        }

        public Quaternion localRotation
        {
            get => m_localRotation;
            set => m_localRotation = Quaternion.Normalize(value);
        }

        public Vector3 localScale
        {
            get => m_localScale;
            set => m_localScale = value;
        }

        public Vector3 localEulerAngles
        {
            get => m_localRotation.eulerAngles;
            set => m_localRotation = Quaternion.Euler(value);
        }

        // ---- world values ----

        public Vector3 position
        {
            get => m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition);
            set => m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = Quaternion.Normalize(m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value);
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_localScale;
                return m_parent == null ? s : Vector3.Scale(m_parent.lossyScale, s);
            }
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        // ---- conversions ----

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, position);
            return m_parent == null ? p : m_parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = m_parent == null ? position : m_parent.InverseTransformPoint(position);
            p = Quaternion.Inverse(m_localRotation) * (p - m_localPosition);
            return new Vector3(Div(p.x, m_localScale.x), Div(p.y, m_localScale.y), Div(p.z, m_localScale.z));
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;

        // ---- movement ----

        // The game rotates only in local space (Space.Self).
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            localRotation = m_localRotation * Quaternion.Euler(eulers);
        }

        public void LookAt(Transform target, Vector3 worldUp) => LookAt(target.position, worldUp);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1E-12f) rotation = Quaternion.LookRotation(direction, worldUp);
        }
    }
}
