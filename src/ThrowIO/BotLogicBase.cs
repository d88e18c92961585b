/*
 * Base behaviour that BotController calls into. Init binds the controller, its Character and its
 * transform and clears Move and Fire, and the three hooks do nothing unless overridden.
 */
using UnityEngine;
using UnityEngine.AI;

namespace ThrowIO
{
    public class BotLogicBase : MonoBehaviour
    {
        protected BotController c;
        protected Transform t;
        protected Character character;

        public virtual void Init(BotController controller)
        {
            c = controller;
            character = c.character;
            t = controller.transform;

            c.Move = Vector3.zero;
            c.Fire = false;
        }

        public virtual void onSpawned() { }

        public virtual void update(float deltaTime) { }

        public virtual void CollisionWithObstacle(Collision collision) { }
    }
}
