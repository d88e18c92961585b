/*
 * Spawn locations are this object's child transforms, cached by Init or on first access.
 * GetRandomPoint starts at a random child and walks the list cyclically. It returns the first
 * point with no initialized character within 5 units on the plane, or the starting point when
 * every point is occupied.
 */
using UnityEngine;

namespace ThrowIO
{
    public class SpawnPoints : MonoBehaviour
    {
        private Transform[] points;
        public Transform[] Points
        {
            get
            {
                if (points == null)
                {
                    getPoints();
                }

                return points;
            }
        }
        public void Init()
        {
            getPoints();
        }

        public Transform GetRandomPoint()
        {
            // This searches the whole scene for characters on every call.
            Character[] chars = FindObjectsOfType<Character>();

            // At least one child is required, because with none the final lookup indexes an empty
            // array and throws.
            int randomIndex = Random.Range(0, Points.Length);

            for (int i = 0; i < Points.Length; i++)
            {
                // Worked example: with 4 points and a start of 2, the points are checked in the
                // order 2, 3, 0, 1.
                int index = (randomIndex + i) % Points.Length;

                Transform point = Points[index];

                if (isSomthingInRadius(point.position, chars, 5))
                {
                    continue;
                }
                else
                {
                    return point;
                }
            }

            return points[randomIndex];
        }

        private bool isSomthingInRadius(Vector3 point, Character[] chars, float radius)
        {
            foreach (var c in chars)
            {
                if (c.Initialized)
                {
                    if (Utils.CheckPlanarDistance(point, c.t.position, radius))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void getPoints()
        {
            // The array is sized once, from the child count at the first call, and later calls
            // refill the same slots.
            if (points == null)
            {
                points = new Transform[transform.childCount];
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                points[i] = transform.GetChild(i);
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            for (int i = 0; i < transform.childCount; i++)
            {
                Gizmos.DrawSphere(transform.GetChild(i).position, 1);
            }
        }
    }
}
