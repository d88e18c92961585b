/*
 * Keeps up to MaxBonuses pickups scattered over a rectangle between two corner transforms, placing
 * each at a grid cell nudged onto the NavMesh. Awake builds a dictionary with one empty slot per
 * integer cell, keyed by Utils.Pairing. OnJoinedRoomCustom fills the field at once and then lets
 * FixedUpdate add one pickup per physics tick until the count is back at the limit. TryToGetPoint
 * collects the pickup at a cell, returning it to the Core pool and freeing the slot, and OnDestroy
 * returns whatever is left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace ThrowIO
{
    public class BonusesSpawner : MonoBehaviour
    {
        private bool isEnabled = false;

        [SerializeField]
        private Corners corners;
        private GameObject[] pointPrefabs;
        [SerializeField]
        private int MaxBonuses = 300;
        
        /// <summary>
        /// Count of pickups currently placed: spawnPoint raises it, TryToGetPoint lowers it, and it
        /// also picks the prefab for the next pickup.
        /// </summary>
        private int pointsNumber;

        /// <summary>
        /// One entry per integer cell of the corner rectangle, holding null when that cell has no
        /// pickup.
        /// </summary>
        private Dictionary<int, Transform> points;
        int minx;
        int maxx;
        int minz;
        int maxz;

        private NavMeshHit navHit;

        private void Awake()
        {
            init();
        }

        private void init()
        {
            pointPrefabs = Core.GameSettings.Prefabs.pointPrefabs;

            points = new Dictionary<int, Transform>();

            // Corner positions are truncated toward zero, so a corner at x = -3.7 gives -3.
            minx = (int)corners.leftBottom.position.x;
            minz = (int)corners.leftBottom.position.z;

            maxx = (int)corners.rightTop.position.x;
            maxz = (int)corners.rightTop.position.z;

            int pair;
            // Both bounds are inclusive: corners at (0,0) and (10,4) give 11 × 5 = 55 keys.
            for (var x = minx; x <= maxx; x +=  1)
            for (var z = minz; z <= maxz; z += 1)
            {
                pair = Utils.Pairing(x, z);
                points.Add(pair, null);
            }

            isEnabled = false;
        }
        
        public void OnJoinedRoomCustom()
        {
            prewarm();
            isEnabled = true;
        }

        private void prewarm()
        {
            // The loop runs MaxBonuses minus the starting count times. Attempts that find no free
            // cell add nothing, and FixedUpdate makes up the shortfall later.
            for (int i = pointsNumber; i < MaxBonuses; i++)
            {
                spawnRandomPoint();
            }
        }

        private void spawnRandomPoint()
        {
            Vector3 origin = new Vector3(0f, 0f, 0f);
            int pair = 0;

            // The integer overload of Random.Range excludes its max, hence the +1 so that maxx and
            // maxz can be drawn.
            origin.x = Random.Range(minx, maxx+1);
            origin.z = Random.Range(minz, maxz+1);
            
            // Odd coordinates are bumped to the next even one, so pickups sit on a two-unit
            // lattice; an odd max steps down instead, so the cell stays inside the bounds.
            if (origin.x % 2f != 0f)
                origin.x += origin.x < maxx ? 1f : -1f;
            
            if (origin.z % 2f != 0f)
                origin.z += origin.z < maxz ? 1f : -1f;


            // Jitter of up to 0.8 units keeps pickups off a visible grid. After a good sample it
            // is replaced by the offset to the actual NavMesh point.
            Vector3 randomOffset = new Vector3(Random.Range(-0.8f, 0.8f), 0f, Random.Range(-0.8f, 0.8f));

            pair = Utils.Pairing((int)origin.x, (int)origin.z);
            
            // A cell counts as valid only if the NavMesh has a point near the jittered position
            // and that point lies within 0.8 units of the cell centre on the ground plane. The
            // offset is then rewritten so the pickup sits on that NavMesh point.
            bool isValid = NavMesh.SamplePosition(origin + randomOffset, out navHit, 0.8f, NavMesh.AllAreas);

            if (Utils.CheckPlanarDistance(navHit.position, origin, 0.8f))
            {
                randomOffset = navHit.position - origin;
                randomOffset.y = 0f;
            }
            else
            {
                isValid = false;
            }

            int innerCounter = 0;
            // On an occupied or invalid cell the search steps right by two, wraps to the next row
            // and then back to the first row. It gives up after eleven more cells, and a give-up
            // spawns nothing on this call.
            while (points[pair] != null || !isValid)
            {
                origin.x += 2f;
                
                if (origin.x > maxx)
                {
                    origin.x = minx;
                    origin.z += 2f;

                    if (origin.z > maxz)
                    {
                        origin.z = minz;
                    }
                }

                pair = Utils.Pairing((int)origin.x, (int)origin.z);
                isValid = NavMesh.SamplePosition(origin + randomOffset, out navHit, 0f, NavMesh.AllAreas);

                if (Utils.CheckPlanarDistance(navHit.position, origin, 0.8f))
                {
                    randomOffset = navHit.position - origin;
                    randomOffset.y = 0f;
                }
                else
                {
                    isValid = false;
                }

                innerCounter++;
                if (innerCounter > 10)
                    return;
            }

            spawnPoint(origin, pair, randomOffset);
        }

        private void spawnPoint(Vector3 origin, int pair, Vector3 randomOffset)
        {
            // Prefabs rotate with the running count, so with three prefabs counts 0, 1, 2, 3 use
            // prefabs 0, 1, 2, 0. The pooled object is fetched by the prefab's name.
            points[pair] = Core.GetFromPool(pointPrefabs[pointsNumber % pointPrefabs.Length].name).transform;
            points[pair].position = origin + randomOffset + new Vector3(0f, 0.07f, 0f);
            points[pair].gameObject.SetActive(true);

            pointsNumber++;
        }
        
        private void OnDestroy()
        {
            // Walks the same inclusive cell range as init, so every key read here exists.
            for (var x = minx; x <= maxx; x += 1)
                for (var z = minz; z <= maxz; z ++)
                {
                    var pair = Utils.Pairing(x, z);
                    if (points[pair] != null && points[pair].gameObject != null)
                    {
                        Core.ReturnToPool(points[pair].gameObject);
                        points[pair] = null;
                    }
                }
        }

        private void FixedUpdate()
        {
            if(!isEnabled)
                return;
            
            if (pointsNumber < MaxBonuses)
            {
                spawnRandomPoint();
            }
        }

        /// <summary>
        /// Coordinates outside the grid, or an empty cell, return false with no side effects. A hit
        /// frees the cell and lowers the count, so FixedUpdate will place a replacement somewhere.
        /// </summary>
        public bool TryToGetPoint(int x, int z)
        {
            int pair = Utils.Pairing(x, z);

            if (points.ContainsKey(pair) && points[pair] != null)
            {
                Core.ReturnToPool(points[pair].gameObject);
                points[pair] = null;
                pointsNumber--;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Two scene transforms marking opposite corners of the spawn rectangle; only their x and z are
    /// read.
    /// </summary>
    [System.Serializable]
    public class Corners
    {
        public Transform rightTop;
        public Transform leftBottom;
    }
}
