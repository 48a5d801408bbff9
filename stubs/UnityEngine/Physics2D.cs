// Stand-in for Unity's 2D physics (part of the host engine): colliders, a rigidbody, point and ray
// queries, and trigger enter events, enough for the road's pieces and the ball.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset = Vector2.zero;
        public bool isTrigger;

        /// <summary>Whether a world point lies inside, measured in the collider's own space.</summary>
        public bool OverlapPoint(Vector2 point) => Contains(transform.InverseTransformPoint(point) - (Vector3)offset);

        internal abstract bool Contains(Vector3 local);

        /// <summary>The point of this collider nearest to a world point.</summary>
        internal abstract Vector3 Closest(Vector3 world);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override bool Contains(Vector3 p) => Mathf.Abs(p.x) <= size.x / 2 && Mathf.Abs(p.y) <= size.y / 2;

        internal override Vector3 Closest(Vector3 world)
        {
            var p = transform.InverseTransformPoint(world) - (Vector3)offset;
            p = new Vector3(Mathf.Clamp(p.x, -size.x / 2, size.x / 2), Mathf.Clamp(p.y, -size.y / 2, size.y / 2));
            return transform.TransformPoint(p + (Vector3)offset);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override bool Contains(Vector3 p) => new Vector2(p.x, p.y).magnitude <= radius;

        internal Vector3 center => transform.TransformPoint(offset);
        internal float worldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y));

        internal override Vector3 Closest(Vector3 world)
        {
            var d = (Vector2)(world - center);
            return d.magnitude <= worldRadius ? world : center + (Vector3)(d.normalized * worldRadius);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity = Vector2.zero;
        internal readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        static IEnumerable<Collider2D> Active() => Engine.colliders.Where(c => c.isActiveAndEnabled).ToList();

        /// <summary>
        /// Colliders along a ray, nearest first. A zero direction gives the colliders that contain
        /// the origin.
        /// </summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity)
        {
            var hits = new List<RaycastHit2D>();
            var dir = direction.normalized;
            float max = dir == Vector2.zero ? 0 : Mathf.Min(distance, 1000f);
            // The ray is sampled every 0.05 units and stops at 1000. A collider thinner than a
            // step can be missed, and each hit point is the first sample inside, not Unity's exact
            // edge point.
            for (float d = 0; d <= max; d += 0.05f)
            {
                var p = origin + dir * d;
                foreach (var c in Active())
                    if (!hits.Any(h => h.collider == c) && c.OverlapPoint(p))
                        hits.Add(new RaycastHit2D { collider = c, point = p });
            }
            return hits.ToArray();
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca)
                return (b.Closest(ca.center) - ca.center).magnitude <= ca.worldRadius;
            if (b is CircleCollider2D)
                return Overlap(b, a);
            return a.OverlapPoint(b.Closest(a.transform.TransformPoint(a.offset)))
                || b.OverlapPoint(a.Closest(b.transform.TransformPoint(b.offset)));
        }

        /// <summary>One physics step: moves rigidbodies by their velocity and sends
        /// OnTriggerEnter2D to both objects when a rigidbody's collider starts to overlap another.</summary>
        internal static void Simulate()
        {
            var active = Active().ToList();
            foreach (var go in Engine.objects.ToList())
            {
                var body = go.GetComponent<Rigidbody2D>();
                if (body == null || !go.activeInHierarchy)
                    continue;
                // A body only moves by its velocity here, with no gravity and no collision
                // response as in Unity.
                if (body.velocity != Vector2.zero)
                    go.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                var own = go.GetComponents<Collider2D>().Where(c => c.isActiveAndEnabled).ToList();
                var now = new HashSet<Collider2D>(active.Where(o => o.gameObject != go && own.Any(c => Overlap(c, o))));
                // OnTriggerEnter2D is sent for every new overlap whatever isTrigger says. Unity
                // sends it only when one of the two colliders is a trigger.
                foreach (var other in now.Where(o => !body.touching.Contains(o)).ToList())
                {
                    foreach (var b in go.GetComponents<MonoBehaviour>())
                        Engine.Send(b, "OnTriggerEnter2D", other);
                    foreach (var b in other.gameObject.GetComponents<MonoBehaviour>())
                        Engine.Send(b, "OnTriggerEnter2D", own[0]);
                }
                body.touching.Clear();
                body.touching.UnionWith(now);
            }
        }
    }
}
