/*
 * Bot navigation points are this object's child transforms, each paired with the time it was last
 * handed out. GetWaypoint scans cyclically from a random start for a point within maxRadius of the
 * target that has not been handed out in the last 3 seconds, so bots spread out. If none
 * qualifies, it returns any random point. GetRandomPoint runs the same scan. In battle royale it
 * wants a point inside 80% of the ring radius; in other modes it wants one with no player within 5
 * units.
 */
using UnityEngine;

namespace ThrowIO
{
    public class WayPoints : MonoBehaviour
    {
        private Transform[] points;
        private float[] pointsRequestTimes;

        /// <summary>
        /// A point stays reserved for this many seconds after GetWaypoint returns it.
        /// </summary>
        private const float DISABLE_POINT_TIME = 3f;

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


        public Transform GetWaypoint(Vector3 targetPosition, float maxRadius)
        {
            int length = Points.Length;
            int randomIndex = Random.Range(0, length);
            float time = Time.time;

            for (int i = 0; i < length; i++)
            {
                int index = (i + randomIndex) % length;

                // Worked example: a point returned at time 10 passes this test again only after
                // time 13.
                if (Utils.CheckPlanarDistance(Points[index].position, targetPosition, maxRadius) && time - pointsRequestTimes[index] > DISABLE_POINT_TIME)
                {
                    pointsRequestTimes[index] = time;
                    return Points[index];
                }
            }

            // This fallback ignores reservations and does not stamp a time.
            return Points[Random.Range(0, Points.Length)];
        }


        public Transform GetRandomPoint()
        {
            int randomIndex = Random.Range(0, Points.Length);

            for (int i = 0; i < Points.Length; i++)
            {
                int index = (randomIndex + i) % Points.Length;

                Transform point = Points[index];

                // In battle royale, nearby players are not checked.
                if (GameCore.GameMode.Type == GameMode.BattleRoyale)
                {
                    if (isInBattleRoyaleCircle(point.position))
                    {
                        return point;
                    }
                }
                else
                {
                    if (isSomthingInRadius(point.position, 5))
                    {
                        continue;
                    }
                    else
                    {
                        return point;
                    }
                }
            }

            // When no point qualifies, the random starting point is returned anyway.
            return points[randomIndex];
        }

        private bool isInBattleRoyaleCircle(Vector3 point)
        {
            Vector3 ringPoint = GameModeBattleRoyale.ring.t.position;
            float ringRadius = GameModeBattleRoyale.ring.radius;

            // Worked example: a ring radius of 50 accepts points within 40 units of the ring
            // center.
            return Utils.CheckPlanarDistance(point, ringPoint, ringRadius - ringRadius * 0.2f);
        }

        private bool isSomthingInRadius(Vector3 point, float radius)
        {
            foreach (var c in GameCore.PlayersInRoom)
            {
                // Unity's null check also skips characters that have been destroyed.
                if (c != null && c.Initialized)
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
            if (points == null)
            {
                points = new Transform[transform.childCount];
            }

            if (pointsRequestTimes == null)
            {
                pointsRequestTimes = new float[points.Length];
            }

            for (int i = 0; i < transform.childCount; i++)
            {
                points[i] = transform.GetChild(i);
                // Starting at -999 makes every point available at once, because the current time
                // minus -999 is always more than 3.
                pointsRequestTimes[i] = -999;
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
