/*
 * Caches its transform in Awake and exposes public hit position, hit normal and previous-distance
 * fields.
 */
using UnityEngine;

namespace ThrowIO
{
    public class Projectile : MonoBehaviour
    {
        public Transform t;
        public Vector3 hitPosition;
        public Vector3 hitNormal;
        public float prevDistance;

        void Awake()
        {
            t = transform;
        }
    }
}
