/*
 * Holds the Move, Rotation and Fire values that other code reads. update is a per-tick hook that
 * subclasses override to fill them, and it does nothing here.
 */
using UnityEngine;

namespace ThrowIO
{
    public class PlayerInput : MonoBehaviour
    {
        public Vector2 Move;
        public Vector2 Rotation;
        public bool Fire;

        public virtual void update(float deltaTime)
        {

        }
    }
}
