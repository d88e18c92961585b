// Stand-in for Unity's UnityEngine.Collider and its shapes (CapsuleCollider, SphereCollider, BoxCollider, CharacterController): simple shapes for PhysicsWorld.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // The world-space shape PhysicsWorld tests; false when the collider has no shape of its own.
        internal virtual bool GetShape(out PhysicsWorld.Shape shape)
        {
            shape = default(PhysicsWorld.Shape);
            return false;
        }
    }

    // A capsule standing upright in world space: a vertical segment with a radius.
    public sealed class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        internal override bool GetShape(out PhysicsWorld.Shape shape)
        {
            shape = PhysicsWorld.Shape.Capsule(transform, center, radius, height);
            return true;
        }
    }

    public sealed class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        internal override bool GetShape(out PhysicsWorld.Shape shape)
        {
            shape = PhysicsWorld.Shape.Capsule(transform, center, radius, 0f);
            return true;
        }
    }

    // Taken as the axis-aligned box that holds the (possibly rotated) box in world space.
    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override bool GetShape(out PhysicsWorld.Shape shape)
        {
            shape = PhysicsWorld.Shape.Box(transform, center, size);
            return true;
        }
    }

    // Only switched on and off by the game (Character.cs); it takes no part in the simulation.
    public class CharacterController : Collider
    {
    }
}
