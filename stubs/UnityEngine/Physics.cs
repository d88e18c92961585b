// Stand-in for Unity's UnityEngine.Physics, Ray, RaycastHit and QueryTriggerInteraction: raycasts against PhysicsWorld's simple shapes.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        /// <summary>
        /// Triggers are hit under UseGlobal here, which matches Unity only while
        /// Physics.queriesHitTriggers keeps its default of true.
        /// </summary>
        UseGlobal = 0,
        Ignore = 1
    }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin
        {
            get { return m_Origin; }
            set { m_Origin = value; }
        }

        public Vector3 direction
        {
            get { return m_Direction; }
            set { m_Direction = value.normalized; }
        }
    }

    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;

        public Vector3 point
        {
            get { return m_Point; }
            set { m_Point = value; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
            set { m_Normal = value; }
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        // Transforms are always read as they are, so this changes nothing.
        public static bool autoSyncTransforms { get; set; } = true;

        public static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            RaycastHit hit;
            return PhysicsWorld.Raycast(ray, maxDistance, layerMask, queryTriggerInteraction, out hit);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            return PhysicsWorld.Raycast(ray, float.PositiveInfinity, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal, out hitInfo);
        }
    }
}
