// Stand-in for Unity's 2D physics queries: circle and box colliders, OverlapCircleAll,
// LinecastAll and RaycastAll over the live, enabled colliders of active objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal abstract bool Overlaps(Vector2 center, float radius);
        /// <summary>Where the segment first meets the collider, as a fraction of its length.</summary>
        internal abstract bool Crossing(Vector2 from, Vector2 to, out float fraction);
        internal Vector2 Scale2 { get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        private float WorldRadius => radius * Mathf.Max(Scale2.x, Scale2.y);
        public override Bounds bounds => new Bounds(transform.position, Vector3.one * WorldRadius * 2f);

        internal override bool Overlaps(Vector2 center, float r) => Vector2.Distance(center, transform.position) <= r + WorldRadius;

        internal override bool Crossing(Vector2 from, Vector2 to, out float fraction)
        {
            fraction = 0f;
            Vector2 c = transform.position, d = to - from, f = from - c;
            float r = WorldRadius;
            if (f.sqrMagnitude <= r * r) return true;
            float a = Vector2.Dot(d, d), b = 2f * Vector2.Dot(f, d), k = Vector2.Dot(f, f) - r * r;
            float disc = b * b - 4f * a * k;
            if (a < 1e-12f || disc < 0f) return false;
            fraction = (-b - (float)Math.Sqrt(disc)) / (2f * a);
            return fraction >= 0f && fraction <= 1f;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        /// <summary>
        /// The box is axis-aligned and ignores the Transform's rotation, unlike Unity's
        /// BoxCollider2D, which turns with its Transform.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.position, new Vector3(size.x * Scale2.x, size.y * Scale2.y, 0f));

        internal override bool Overlaps(Vector2 center, float r) => Vector2.Distance(bounds.ClosestPoint(center), center) <= r;

        internal override bool Crossing(Vector2 from, Vector2 to, out float fraction)
        {
            Bounds b = bounds;
            float enter = 0f, exit = 1f;
            Vector2 d = to - from;
            fraction = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float o = axis == 0 ? from.x : from.y, dir = axis == 0 ? d.x : d.y;
                float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
                if (Math.Abs(dir) < 1e-9f)
                {
                    if (o < lo || o > hi) return false;
                    continue;
                }
                float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
                if (enter > exit) return false;
            }
            fraction = enter;
            return true;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;
        public float fraction;
    }

    public static class Physics2D
    {
        /// <summary>
        /// A default mask of -1 includes every layer, Ignore Raycast among them; Unity's Physics2D
        /// queries default to DefaultRaycastLayers, which leave that layer out.
        /// </summary>
        private static IEnumerable<Collider2D> Colliders(int layerMask)
        {
            foreach (var c in Object.FindObjectsOfType<Collider2D>())
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1)
        {
            var hits = new List<Collider2D>();
            foreach (var c in Colliders(layerMask))
                if (c.Overlaps(point, radius)) hits.Add(c);
            return hits.ToArray();
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = -1)
        {
            var hits = new List<RaycastHit2D>();
            float length = Vector2.Distance(start, end);
            foreach (var c in Colliders(layerMask))
                if (c.Crossing(start, end, out float f))
                    hits.Add(new RaycastHit2D { collider = c, fraction = f, distance = f * length, point = Vector2.Lerp(start, end, f) });
            hits.Sort((a, b) => a.fraction.CompareTo(b.fraction));
            return hits.ToArray();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask = -1) =>
            LinecastAll(origin, origin + direction.normalized * distance, layerMask);
    }
}
