// Stand-in for Unity's UnityEngine.Rigidbody: moved by PhysicsWorld (velocity, MovePosition); no gravity, no rotation.
namespace UnityEngine
{
    public sealed class Rigidbody : Component
    {
        public bool isKinematic;

        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;
        internal bool m_HasMoveTarget;
        internal Vector3 m_MoveTarget;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        // Kept but never applied: bodies do not turn.
        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        // Reached during the next physics step.
        public void MovePosition(Vector3 position)
        {
            m_MoveTarget = position;
            m_HasMoveTarget = true;
        }
    }
}
