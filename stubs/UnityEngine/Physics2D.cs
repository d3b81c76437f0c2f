// Stand-in for Unity's 2D physics: bodies move by their velocity each fixed step (MovePosition applies in the
// next one); circles are the one collider shape; OnTriggerEnter2D goes to both sides when a pair begins to
// overlap (one a trigger, one with a body) unless IgnoreCollision; Raycast and CircleCastAll test circles on a
// layer mask. No solid collisions, no gravity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        private Vector2? movePosition;

        public Vector2 velocity;
        /// <summary>
        /// Here rotation is only a stored value and never turns the transform, whereas in Unity
        /// setting it rotates the body.
        /// </summary>
        public float rotation;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void MovePosition(Vector2 position) => movePosition = position;

        public void SetRotation(float angle) => rotation = angle;

        internal void Step(float deltaTime)
        {
            position = movePosition ?? position + velocity * deltaTime;
            movePosition = null;
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;

        internal abstract float Radius { get; }
        internal Vector2 Center => transform.position;

        public Vector2 ClosestPoint(Vector2 position)
        {
            Vector2 offset = position - Center;
            return offset.magnitude <= Radius ? position : Center + offset.normalized * Radius;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float Radius => radius;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
    }

    public static class Physics2D
    {
        private static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
        private static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => ignored.Add(Pair(collider1, collider2));

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D nearest = default;
            direction = direction.normalized;
            foreach (Collider2D collider in OnLayers(layerMask))
            {
                Vector2 fromCenter = origin - collider.Center;
                float along = Vector2.Dot(fromCenter, direction), outside = fromCenter.sqrMagnitude - collider.Radius * collider.Radius;
                float hitAt = outside <= 0 ? 0 : -along - MathF.Sqrt(along * along - outside);
                if (hitAt >= 0 && hitAt <= distance && (!nearest.collider || hitAt < nearest.distance))
                    nearest = new RaycastHit2D { collider = collider, point = origin + direction * hitAt, distance = hitAt };
            }
            return nearest;
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in OnLayers(layerMask))
            {
                // In Unity a hit's distance is how far the circle travels before it first touches
                // the collider, and its point is the contact. This stub instead gives the center's
                // projection onto the cast, clamped to 0..distance, and the collider point nearest
                // the origin.
                float along = Mathf.Clamp(Vector2.Dot(collider.Center - origin, direction), 0, distance);
                if (Vector2.Distance(collider.Center, origin + direction * along) < collider.Radius + radius)
                    hits.Add(new RaycastHit2D { collider = collider, point = collider.ClosestPoint(origin), distance = along });
            }
            return hits.OrderBy(h => h.distance).ThenBy(h => Vector2.Distance(h.point, origin)).ToArray();
        }

        internal static void Reset()
        {
            ignored.Clear();
            touching.Clear();
        }

        internal static void Simulate(float deltaTime)
        {
            foreach (Rigidbody2D body in Engine.Live<Rigidbody2D>().ToList())
                body.Step(deltaTime);

            Collider2D[] colliders = Engine.Live<Collider2D>().Where(c => c.enabled).ToArray();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entering = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    var (a, b) = Pair(colliders[i], colliders[j]);
                    if ((a.isTrigger || b.isTrigger) && (a.GetComponentInParent<Rigidbody2D>() || b.GetComponentInParent<Rigidbody2D>())
                        && !ignored.Contains((a, b)) && Vector2.Distance(a.Center, b.Center) < a.Radius + b.Radius)
                    {
                        now.Add((a, b));
                        if (!touching.Contains((a, b)))
                            entering.Add((a, b));
                    }
                }
            touching = now;

            foreach (var (a, b) in entering)
            {
                Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
                Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
            }
        }

        private static (Collider2D, Collider2D) Pair(Collider2D a, Collider2D b) => a.id < b.id ? (a, b) : (b, a);

        private static IEnumerable<Collider2D> OnLayers(int layerMask)
        {
            return Engine.Live<Collider2D>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);
        }
    }
}
