// Stand-in for Unity's UnityEngine.GameObject: components, activation (Awake/OnEnable/OnDisable
// through Engine), tags, layers and component look-ups honouring inheritance and interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal Transform m_transform;
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_activeSelf = true;
        // The scene of a root object (children use their root's); null while being built or for a prefab asset.
        internal Engine.SceneData m_scene;
        internal bool m_isAsset;
        internal bool m_isPlaceholder;
        private string m_tag = "Untagged";
        private int m_layer;

        public GameObject(string name) : this(name, Engine.ActiveSceneData) { }

        /// <summary>Engine use: an object in the given scene, or in limbo (null) while a file or clone is built.</summary>
        internal GameObject(string name, Engine.SceneData scene)
        {
            m_name = name ?? "";
            m_scene = scene;
            m_transform = (Transform)Engine.CreateComponent(typeof(Transform), this);
            m_components.Add(m_transform);
            Engine.s_objects.Add(this);
        }

        public GameObject gameObject => this;
        public Transform transform => m_transform;

        public string tag
        {
            get => m_tag;
            // Any string is kept here, and null or empty becomes "Untagged"; Unity throws for a
            // tag that is not defined in the project.
            set => m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public int layer
        {
            get => m_layer;
            // Any int is stored here; Unity accepts only layers 0 to 31 and logs an error for any
            // other value.
            set => m_layer = value;
        }

        public bool CompareTag(string tag) => m_tag == tag;

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                if (!m_activeSelf || m_destroyed) return false;
                Transform parent = m_transform.m_parent;
                if (parent != null) return parent.m_gameObject.activeInHierarchy;
                return m_scene != null && m_scene.isLoaded;
            }
        }

        internal Engine.SceneData RootScene => m_transform.root.m_gameObject.m_scene;

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_activeSelf = value;
            Engine.HierarchyChanged(this, wasActive);
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Engine.AddComponent(this, componentType, true);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// A type that is neither a Component nor an interface gives null here, while Unity throws
        /// an ArgumentException for it.
        /// </summary>
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && c is T t) list.Add(t);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            var result = new T[list.Count];
            for (int i = 0; i < list.Count; i++) result[i] = (T)(object)list[i];
            return result;
        }

        // Depth first, this object first; inactive objects are skipped unless includeInactive.
        internal void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (m_destroyed) return;
            if (!includeInactive && !activeInHierarchy) return;
            foreach (Component c in m_components)
            {
                if (!c.m_destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (Transform child in m_transform.m_children.ToArray())
            {
                child.m_gameObject.CollectInChildren(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_transform; t != null; t = t.m_parent)
            {
                if (!t.m_gameObject.activeInHierarchy) continue;
                Component c = t.m_gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>Calls the method on every MonoBehaviour of this object (disabled ones too).</summary>
        public void SendMessage(string methodName, object value) => Engine.SendMessage(this, methodName, value);

        // ---- finding ----

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that no loaded active object carries gives null here, while Unity throws for a
            // tag that is not defined in the project.
            foreach (GameObject go in Engine.LoadedActiveObjects())
            {
                if (go.m_tag == tag) return go;
            }
            return null;
        }
    }
}
