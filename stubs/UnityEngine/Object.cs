// Stand-in for Unity's UnityEngine.Object: names, Unity's null rules for destroyed objects,
// Instantiate, deferred Destroy, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextInstanceId;

        internal readonly int m_instanceId = ++s_nextInstanceId;
        internal bool m_destroyed;
        internal bool m_destroyPending;
        internal string m_name = "";

        public string name
        {
            get
            {
                if (this is Component c) return c.m_gameObject != null ? c.m_gameObject.m_name : "";
                return m_name;
            }
            set
            {
                if (this is Component c) { if (c.m_gameObject != null) c.m_gameObject.m_name = value ?? ""; }
                else m_name = value ?? "";
            }
        }

        public int GetInstanceID() => m_instanceId;

        private static bool CompareBaseObjects(Object lhs, Object rhs)
        {
            bool lhsNull = lhs is null || lhs.m_destroyed;
            bool rhsNull = rhs is null || rhs.m_destroyed;
            if (lhsNull && rhsNull) return true;
            if (lhsNull || rhsNull) return false;
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
        public static implicit operator bool(Object exists) => !(exists is null) && !exists.m_destroyed;

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return CompareBaseObjects(this, other as Object);
        }

        public override int GetHashCode() => m_instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object =>
            (T)Engine.CloneObject(original, null, false, null, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)Engine.CloneObject(original, parent, false, null, null, null);

        // ---- Destroy ----

        /// <summary>Deferred to the end of the current frame (or of the next Engine.Step).</summary>
        public static void Destroy(Object obj)
        {
            if (obj is null || obj.m_destroyed || obj.m_destroyPending) return;
            obj.m_destroyPending = true;
            Engine.s_pendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.m_gameObject;
            if (go == null) return;
            if (go.m_transform.m_parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.m_scene = Engine.s_dontDestroyScene;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (Object o in Engine.FindLoaded(typeof(T))) found.Add((T)o);
            return found.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindLoaded(type)) return o;
            return null;
        }
    }
}
