/*
 * Runs the shrinking ring for the battle royale mode. Awake centers the ring on a randomly chosen
 * spawn point and leaves the object active only in that mode. Update shrinks the ring while the
 * game state is Game. The two checks compare an object's planar distance from the center with the
 * current radius, which is the scale times a fixed base radius, so it shrinks along with the
 * visual.
 */
using UnityEngine;

namespace ThrowIO
{
    public class BattleRoyaleRing : MonoBehaviour
    {
        [SerializeField] float minX;
        [SerializeField] float maxX;
        [SerializeField] float minZ;
        [SerializeField] float maxZ;

        [SerializeField] float startScale;
        [SerializeField] float scaleSpeed;
        [SerializeField] float minScale;

        [SerializeField] Transform[] spawnPoints;


        Vector3 randomCenter;
        float scale;

        public Transform t { get; private set; }

        public float radius
        {
            get
            {
                return scale * baseRadius;
            }
        }

        /// <summary>
        /// Radius per unit of scale: at scale 10 the radius is 1.3.
        /// </summary>
        float baseRadius = 0.13f;

        void Awake()
        {
            t = transform;
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to Length-1.
            // An empty array makes this throw.
            randomCenter = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
            scale = startScale;
            t.position = randomCenter;
            gameObject.SetActive(GameCore.TargetGameMode == GameMode.BattleRoyale);
        }

        void Update()
        {
            if (GameCore.States.state != GameState.Game)
                return;

            // The scale drops by scaleSpeed per second, for example by about 0.0083 a frame at 0.5
            // per second and 60 fps, and never goes below minScale.
            scale -= Time.deltaTime * scaleSpeed;
            if (scale < minScale)
                scale = minScale;
            // Only x and y are set, so z keeps its current value.
            Vector3 scaleVector = t.localScale;
            scaleVector.x = scale;
            scaleVector.y = scale;
            t.localScale = scaleVector;
        }

        public bool IsOutside(Transform t)
        {
            return !Utils.CheckPlanarDistance(t.position, randomCenter, radius);
        }

        /// <summary>
        /// The percentage scales the current radius, so 0.5 returns true for anything beyond half
        /// the ring's radius.
        /// </summary>
        public bool IsNotCloserThan(Transform t, float percentage)
        {
            return !Utils.CheckPlanarDistance(t.position, randomCenter, radius * percentage);
        }
    }
}
