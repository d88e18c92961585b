// Stand-in for Unity's UnityEngine.AI NavMesh, NavMeshHit and NavMeshPath: the walkable area is the flat plane y = 0, paths are straight lines.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        private Vector3 m_Position;
        private bool m_Hit;

        public Vector3 position
        {
            get { return m_Position; }
            set { m_Position = value; }
        }

        public bool hit
        {
            get { return m_Hit; }
            set { m_Hit = value; }
        }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public int GetCornersNonAlloc(Vector3[] results)
        {
            int count = System.Math.Min(results.Length, m_Corners.Length);
            System.Array.Copy(m_Corners, results, count);
            return count;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        private const float WalkableHeight = 0f;

        // The nearest walkable point is the source dropped onto the plane.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            // Only the height gap is tested against maxDistance, and areaMask is ignored, unlike
            // Unity.
            if (Mathf.Abs(sourcePosition.y - WalkableHeight) > maxDistance)
            {
                hit.position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
                return false;
            }
            hit.position = new Vector3(sourcePosition.x, WalkableHeight, sourcePosition.z);
            hit.hit = true;
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.m_Corners = new[]
            {
                new Vector3(sourcePosition.x, WalkableHeight, sourcePosition.z),
                new Vector3(targetPosition.x, WalkableHeight, targetPosition.z)
            };
            // Always true here, and areaMask is ignored.
            return true;
        }
    }
}
