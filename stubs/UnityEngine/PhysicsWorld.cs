// Stand-in for Unity's physics simulation (the PhysX step): moves Rigidbodies, finds overlapping simple shapes,
// sends trigger and collision messages, pushes bodies apart, and answers raycasts.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // Fast bodies move in sub-steps of at most this length, so a thrown weapon does not pass through a capsule.
        private const float MaxSubstepMove = 0.25f;
        private const int MaxSubsteps = 32;

        // A shape in world space: an upright capsule (segment bottom..top with radius; a sphere when bottom == top)
        // or an axis-aligned box (bottom = min corner, top = max corner).
        internal struct Shape
        {
            internal bool isBox;
            internal Vector3 bottom;
            internal Vector3 top;
            internal float radius;

            /// <summary>
            /// The rotation is not used: the capsule always stands along world Y, with its radius
            /// scaled by the larger of X and Z and its height by Y, whereas Unity's CapsuleCollider
            /// turns with its Transform.
            /// </summary>
            internal static Shape Capsule(Transform t, Vector3 center, float radius, float height)
            {
                Vector3 c = t.TransformPoint(center);
                Vector3 s = t.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z));
                float half = Mathf.Max(0f, height * Mathf.Abs(s.y) * 0.5f - r);
                if (height <= 0f)
                {
                    r = radius * Mathf.Max(Mathf.Abs(s.y), Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.z)));
                }
                return new Shape { bottom = c - new Vector3(0f, half, 0f), top = c + new Vector3(0f, half, 0f), radius = r };
            }

            /// <summary>
            /// Rotation is folded into the axis-aligned box that encloses the turned one, so a
            /// turned box is tested larger than Unity's BoxCollider, which keeps its orientation.
            /// </summary>
            internal static Shape Box(Transform t, Vector3 center, Vector3 size)
            {
                Vector3 c = t.TransformPoint(center);
                Vector3 e = Vector3.Scale(size, t.lossyScale) * 0.5f;
                Quaternion q = t.rotation;
                Vector3 ax = q * new Vector3(e.x, 0f, 0f);
                Vector3 ay = q * new Vector3(0f, e.y, 0f);
                Vector3 az = q * new Vector3(0f, 0f, e.z);
                Vector3 ext = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Shape { isBox = true, bottom = c - ext, top = c + ext };
            }
        }

        private sealed class Entry
        {
            internal Collider collider;
            internal Rigidbody body;
            internal Shape shape;
            internal bool hasBody;
            internal bool dynamic;
        }

        // An unordered pair of colliders, compared by reference.
        private struct Pair : IEquatable<Pair>
        {
            internal Collider a;
            internal Collider b;

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(a, other.a) && ReferenceEquals(b, other.b))
                    || (ReferenceEquals(a, other.b) && ReferenceEquals(b, other.a));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair p && Equals(p);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
            }
        }

        private sealed class Contact
        {
            internal Pair pair;
            internal bool trigger;
            internal Vector3 normal; // from b towards a
        }

        private static HashSet<Pair> s_triggerPairs = new HashSet<Pair>();
        private static HashSet<Pair> s_collisionPairs = new HashSet<Pair>();

        // The colliders and shapes of the last step: raycasts between steps see these (as with Unity's
        // autoSyncTransforms off).
        private static List<Entry> s_entries = new List<Entry>();

        internal static void Step(float dt)
        {
            var bodies = new List<Rigidbody>();
            var colliders = new List<Collider>();
            foreach (GameObject go in Engine.LoadedActiveObjects())
            {
                foreach (Component c in go.m_components)
                {
                    if (c.m_destroyed) continue;
                    if (c is Collider collider) colliders.Add(collider);
                    else if (c is Rigidbody body) bodies.Add(body);
                }
            }

            // MovePosition targets are reached at once; velocities are split into sub-steps.
            var movers = new List<Rigidbody>();
            var deltas = new List<Vector3>();
            float maxMove = 0f;
            foreach (Rigidbody body in bodies)
            {
                if (body.m_HasMoveTarget)
                {
                    body.m_HasMoveTarget = false;
                    body.transform.position = body.m_MoveTarget;
                }
                if (body.isKinematic || body.velocity == Vector3.zero) continue;
                movers.Add(body);
                deltas.Add(body.velocity * dt);
                maxMove = Mathf.Max(maxMove, (body.velocity * dt).magnitude);
            }

            var moving = new List<Entry>();
            var fixedOnes = new List<Entry>();
            foreach (Collider collider in colliders)
            {
                if (!collider.enabled) continue;
                var entry = new Entry { collider = collider, body = collider.GetComponentInParent<Rigidbody>() };
                if (!collider.GetShape(out entry.shape)) continue;
                entry.hasBody = entry.body != null;
                entry.dynamic = entry.hasBody && !entry.body.isKinematic;
                (entry.hasBody ? moving : fixedOnes).Add(entry);
            }
            s_entries = new List<Entry>(moving);
            s_entries.AddRange(fixedOnes);

            int steps = Mathf.Clamp(Mathf.CeilToInt(maxMove / MaxSubstepMove), 1, MaxSubsteps);
            var contacts = new List<Contact>();
            var seen = new HashSet<Pair>();
            for (int s = 0; s < steps; s++)
            {
                for (int i = 0; i < movers.Count; i++)
                {
                    movers[i].transform.position += deltas[i] / steps;
                }
                foreach (Entry entry in moving) entry.collider.GetShape(out entry.shape);
                for (int i = 0; i < moving.Count; i++)
                {
                    for (int j = i + 1; j < moving.Count; j++) Test(moving[i], moving[j], contacts, seen);
                    foreach (Entry other in fixedOnes) Test(moving[i], other, contacts, seen);
                }
            }

            Dispatch(contacts);
        }

        private static bool IsLive(Collider collider)
        {
            return collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
        }

        private static void Test(Entry a, Entry b, List<Contact> contacts, HashSet<Pair> seen)
        {
            if (a.hasBody && ReferenceEquals(a.body, b.body)) return;
            bool trigger = a.collider.isTrigger || b.collider.isTrigger;
            if (!trigger && !a.dynamic && !b.dynamic) return;

            Vector3 normal;
            float depth;
            if (!Overlap(a.shape, b.shape, out normal, out depth)) return;

            var pair = new Pair { a = a.collider, b = b.collider };
            if (seen.Add(pair))
            {
                contacts.Add(new Contact { pair = pair, trigger = trigger, normal = normal });
            }
            if (trigger) return;

            // Push non-kinematic bodies apart; a body against a static or kinematic one takes the whole push.
            if (a.dynamic && b.dynamic)
            {
                Push(a, normal * (depth * 0.5f));
                Push(b, normal * (-depth * 0.5f));
            }
            else if (a.dynamic)
            {
                Push(a, normal * depth);
            }
            else
            {
                Push(b, normal * -depth);
            }
        }

        /// <summary>
        /// Only the position moves and the velocity stays as it was, whereas PhysX's contact
        /// response also changes the velocities of the bodies that touch.
        /// </summary>
        private static void Push(Entry entry, Vector3 offset)
        {
            entry.body.transform.position += offset;
            entry.collider.GetShape(out entry.shape);
        }

        private static void Dispatch(List<Contact> contacts)
        {
            var triggers = new HashSet<Pair>();
            var collisions = new HashSet<Pair>();
            foreach (Contact c in contacts)
            {
                if (c.trigger)
                {
                    triggers.Add(c.pair);
                    string message = s_triggerPairs.Contains(c.pair) ? "OnTriggerStay" : "OnTriggerEnter";
                    SendPair(message, c.pair, null, null);
                }
                else
                {
                    collisions.Add(c.pair);
                    // Only OnCollisionEnter is sent for a pair; Unity also sends OnCollisionStay
                    // while the contact lasts and OnCollisionExit when it ends.
                    if (s_collisionPairs.Contains(c.pair)) continue;
                    // Each Collision carries a single contact with only its normal set, while
                    // Unity also fills in the contact points, the impulse and the relative
                    // velocity.
                    var toA = new Collision { m_Collider = c.pair.b, m_Contacts = new[] { new ContactPoint { m_Normal = c.normal } } };
                    var toB = new Collision { m_Collider = c.pair.a, m_Contacts = new[] { new ContactPoint { m_Normal = -c.normal } } };
                    SendPair("OnCollisionEnter", c.pair, toA, toB);
                }
            }
            foreach (Pair pair in s_triggerPairs)
            {
                if (!triggers.Contains(pair)) SendPair("OnTriggerExit", pair, null, null);
            }
            s_triggerPairs = triggers;
            s_collisionPairs = collisions;
        }

        // Sends to both sides while both are still there (a message may have switched one of them off).
        private static void SendPair(string message, Pair pair, object toA, object toB)
        {
            if (!IsLive(pair.a) || !IsLive(pair.b)) return;
            Send(pair.a.gameObject, message, toA ?? pair.b);
            if (!IsLive(pair.a) || !IsLive(pair.b)) return;
            Send(pair.b.gameObject, message, toB ?? pair.a);
        }

        private static void Send(GameObject target, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
            {
                if (behaviour != null) Engine.CallMessage(behaviour, message, argument);
            }
        }

        // ---- overlap tests; the normal points from q towards p ----

        private static bool Overlap(Shape p, Shape q, out Vector3 normal, out float depth)
        {
            if (!p.isBox && !q.isBox) return CapsuleCapsule(p, q, out normal, out depth);
            if (!p.isBox) return CapsuleBox(p, q, out normal, out depth);
            if (!q.isBox)
            {
                bool hit = CapsuleBox(q, p, out normal, out depth);
                normal = -normal;
                return hit;
            }
            return BoxBox(p, q, out normal, out depth);
        }

        // Signed gap between the height ranges [a0, a1] and [b0, b1]: positive when a is above b, 0 when they overlap.
        private static float GapY(float a0, float a1, float b0, float b1)
        {
            if (a0 > b1) return a0 - b1;
            if (a1 < b0) return a1 - b0;
            return 0f;
        }

        private static bool CapsuleCapsule(Shape p, Shape q, out Vector3 normal, out float depth)
        {
            var d = new Vector3(p.bottom.x - q.bottom.x, GapY(p.bottom.y, p.top.y, q.bottom.y, q.top.y), p.bottom.z - q.bottom.z);
            float dist = d.magnitude;
            float reach = p.radius + q.radius;
            normal = dist > 1e-6f ? d / dist : Vector3.right;
            depth = reach - dist;
            return dist < reach;
        }

        private static bool CapsuleBox(Shape c, Shape box, out Vector3 normal, out float depth)
        {
            float cx = Mathf.Clamp(c.bottom.x, box.bottom.x, box.top.x);
            float cz = Mathf.Clamp(c.bottom.z, box.bottom.z, box.top.z);
            var d = new Vector3(c.bottom.x - cx, GapY(c.bottom.y, c.top.y, box.bottom.y, box.top.y), c.bottom.z - cz);
            float dist = d.magnitude;
            if (dist > 1e-6f)
            {
                normal = d / dist;
                depth = c.radius - dist;
                return dist < c.radius;
            }

            // The capsule's axis is inside the box: out through the nearest side.
            float[] gaps = { c.bottom.x - box.bottom.x, box.top.x - c.bottom.x, c.bottom.z - box.bottom.z, box.top.z - c.bottom.z };
            Vector3[] sides = { Vector3.left, Vector3.right, Vector3.back, Vector3.forward };
            int best = 0;
            for (int i = 1; i < 4; i++)
            {
                if (gaps[i] < gaps[best]) best = i;
            }
            normal = sides[best];
            depth = gaps[best] + c.radius;
            return true;
        }

        private static bool BoxBox(Shape p, Shape q, out Vector3 normal, out float depth)
        {
            normal = Vector3.up;
            depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float overlap = Mathf.Min(p.top[i], q.top[i]) - Mathf.Max(p.bottom[i], q.bottom[i]);
                if (overlap <= 0f) return false;
                if (overlap < depth)
                {
                    depth = overlap;
                    normal = Vector3.zero;
                    normal[i] = p.bottom[i] + p.top[i] >= q.bottom[i] + q.top[i] ? 1f : -1f;
                }
            }
            return true;
        }

        // ---- raycasts ----

        internal static bool Raycast(Ray ray, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = ray.direction;
            if (dir.sqrMagnitude < 1e-12f) return false;
            dir.Normalize();

            bool found = false;
            float nearest = maxDistance;
            foreach (Entry entry in s_entries)
            {
                Collider collider = entry.collider;
                if (collider.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                if (collider == null || (layerMask & (1 << collider.gameObject.layer)) == 0 || !IsLive(collider)) continue;
                Shape shape = entry.shape;

                float distance;
                Vector3 normal;
                bool hit = shape.isBox
                    ? RayBox(ray.origin, dir, shape, out distance, out normal)
                    : RayCapsule(ray.origin, dir, shape, out distance, out normal);
                if (hit && distance <= nearest)
                {
                    found = true;
                    nearest = distance;
                    // Only point and normal are set on the hit; Unity's RaycastHit also reports
                    // the distance and the collider that was struck.
                    hitInfo.point = ray.origin + dir * distance;
                    hitInfo.normal = normal;
                }
            }
            return found;
        }

        // A ray that starts inside a shape does not hit it (as in Unity).
        private static bool RayBox(Vector3 o, Vector3 d, Shape box, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < box.bottom[i] || o[i] > box.top[i]) return false;
                    continue;
                }
                float t1 = (box.bottom[i] - o[i]) / d[i];
                float t2 = (box.top[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                }
                tMax = Mathf.Min(tMax, t2);
            }
            if (axis < 0 || tMin < 0f || tMin > tMax) return false;
            distance = tMin;
            normal[axis] = d[axis] > 0f ? -1f : 1f;
            return true;
        }

        private static bool RayCapsule(Vector3 o, Vector3 d, Shape c, out float distance, out Vector3 normal)
        {
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            var nearestOnAxis = new Vector3(c.bottom.x, Mathf.Clamp(o.y, c.bottom.y, c.top.y), c.bottom.z);
            if ((o - nearestOnAxis).sqrMagnitude < c.radius * c.radius) return false;

            // The side of the upright cylinder.
            float px = o.x - c.bottom.x, pz = o.z - c.bottom.z;
            float a = d.x * d.x + d.z * d.z;
            if (a > 1e-12f)
            {
                float b = px * d.x + pz * d.z;
                float disc = b * b - a * (px * px + pz * pz - c.radius * c.radius);
                if (disc >= 0f)
                {
                    float t = (-b - Mathf.Sqrt(disc)) / a;
                    float y = o.y + t * d.y;
                    if (t >= 0f && y >= c.bottom.y && y <= c.top.y)
                    {
                        distance = t;
                        normal = new Vector3(px + t * d.x, 0f, pz + t * d.z) / c.radius;
                    }
                }
            }

            // The two end caps.
            RaySphereCap(o, d, c.bottom, c.radius, -1f, ref distance, ref normal);
            RaySphereCap(o, d, c.top, c.radius, 1f, ref distance, ref normal);
            return !float.IsPositiveInfinity(distance);
        }

        private static void RaySphereCap(Vector3 o, Vector3 d, Vector3 center, float radius, float side, ref float distance, ref Vector3 normal)
        {
            Vector3 m = o - center;
            float b = Vector3.Dot(m, d);
            float disc = b * b - (m.sqrMagnitude - radius * radius);
            if (disc < 0f) return;
            float t = -b - Mathf.Sqrt(disc);
            if (t < 0f || t >= distance) return;
            Vector3 p = o + d * t;
            if ((p.y - center.y) * side < 0f) return;
            distance = t;
            normal = (p - center) / radius;
        }
    }
}
