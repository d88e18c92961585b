// Stand-in for Unity's UnityEngine.Collision and ContactPoint: what OnCollisionEnter receives.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Normal;

        // Points from the other collider towards the receiver.
        public Vector3 normal
        {
            get { return m_Normal; }
        }
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts;

        // The other collider.
        public Collider collider
        {
            get { return m_Collider; }
        }

        public ContactPoint[] contacts
        {
            get { return m_Contacts; }
        }

        public GameObject gameObject
        {
            get { return m_Collider != null ? m_Collider.gameObject : null; }
        }
    }
}
