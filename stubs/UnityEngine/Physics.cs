// Stand-in for the Unity engine (not Unity's code): the orthographic camera and 2D physics as point
// tests. Colliders are boxes, circles and polygons in their object's space; a ray of direction zero
// hits every enabled collider under the point, the nearest (lowest z) first. Contacts send
// OnTriggerEnter2D / OnCollisionEnter2D when two colliders begin to overlap. There are no 3D
// colliders here, so Physics.Raycast hits nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        internal static readonly List<Camera> all = new List<Camera>();
        /// <summary>
        /// Fixed at 1280 by 720 here and constant, unlike Unity, where pixelWidth and pixelHeight
        /// are instance properties read from the camera's viewport; aspect is likewise a plain
        /// field set to that ratio.
        /// </summary>
        public const int pixelWidth = 1280, pixelHeight = 720;
        public float orthographicSize = 5f;
        public float aspect = pixelWidth / (float)pixelHeight;

        public static Camera main { get { return all.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")); } }

        /// <summary>
        /// Assumes an orthographic camera with no rotation and adds p.z to the camera's z, where
        /// Unity applies the camera's full projection and transform.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2 * orthographicSize * aspect,
                               c.y + (p.y / pixelHeight - 0.5f) * 2 * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f) * pixelWidth,
                               ((p.y - c.y) / (2 * orthographicSize) + 0.5f) * pixelHeight, p.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
        internal abstract bool Contains(Vector2 local);
        /// <summary>Corners of the shape's box in its object's space.</summary>
        internal abstract Vector2 Extent { get; }

        internal bool OverlapPoint(Vector2 point)
        {
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z));
            return Contains(new Vector2(local.x - offset.x, local.y - offset.y));
        }
        internal Vector2 Min { get { return Corners().Aggregate((a, b) => new Vector2(Math.Min(a.x, b.x), Math.Min(a.y, b.y))); } }
        internal Vector2 Max { get { return Corners().Aggregate((a, b) => new Vector2(Math.Max(a.x, b.x), Math.Max(a.y, b.y))); } }
        IEnumerable<Vector2> Corners()
        {
            Vector2 e = Extent;
            foreach (var s in new[] { new Vector2(-1, -1), new Vector2(-1, 1), new Vector2(1, -1), new Vector2(1, 1) })
                yield return transform.TransformPoint(new Vector3(offset.x + s.x * e.x, offset.y + s.y * e.y, 0));
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override bool Contains(Vector2 p) { return Math.Abs(p.x) <= size.x / 2 && Math.Abs(p.y) <= size.y / 2; }
        internal override Vector2 Extent { get { return size / 2; } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal override bool Contains(Vector2 p) { return p.sqrMagnitude <= radius * radius; }
        internal override Vector2 Extent { get { return new Vector2(radius, radius); } }
    }

    /// <summary>The points are scene data that src never reads; this one is the unit square.</summary>
    public class PolygonCollider2D : Collider2D
    {
        internal override bool Contains(Vector2 p) { return Math.Abs(p.x) <= 0.5f && Math.Abs(p.y) <= 0.5f; }
        internal override Vector2 Extent { get { return new Vector2(0.5f, 0.5f); } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static IEnumerable<Collider2D> Enabled()
        {
            return Engine.components.OfType<Collider2D>().Where(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy);
        }

        internal static IEnumerable<Collider2D> Hits(Vector2 point)
        {
            return Enabled().Where(c => c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z).ThenByDescending(c => c.order).ToList();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return RaycastAll(origin, direction).FirstOrDefault();
        }
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
        {
            // Any non-zero direction throws here, where Unity casts along it.
            if (direction != Vector2.zero) throw new NotSupportedException("the stand-in casts at a point only");
            return Hits(origin).Select(c => new RaycastHit2D { collider = c }).ToArray();
        }

        static bool Overlap(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                float r = ca.radius * Scale(ca) + cb.radius * Scale(cb);
                return ((Vector2)Centre(ca) - (Vector2)Centre(cb)).sqrMagnitude <= r * r;
            }
            if (b is CircleCollider2D) { Collider2D t = a; a = b; b = t; }
            Vector2 min = b.Min, max = b.Max;
            if (a is CircleCollider2D c)
            {
                Vector2 p = Centre(c);
                Vector2 q = new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
                float r = c.radius * Scale(c);
                return (p - q).sqrMagnitude <= r * r;
            }
            return a.Min.x <= max.x && min.x <= a.Max.x && a.Min.y <= max.y && min.y <= a.Max.y;
        }
        static Vector3 Centre(Collider2D c) { return c.transform.TransformPoint(c.offset); }
        static float Scale(Collider2D c) { Vector3 s = c.transform.lossyScale; return Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }

        /// <summary>Sends the enter messages for the pairs that began to overlap since the last frame.</summary>
        internal static void Contacts()
        {
            // Pairs are tested on axis-aligned bounds, exact only for two circles, no Rigidbody2D
            // is needed, and only enter messages go out, unlike Unity, which tests the exact
            // shapes, needs a Rigidbody2D on one side and also sends Stay and Exit messages.
            List<Collider2D> list = Enabled().ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < list.Count; i++)
                for (int j = i + 1; j < list.Count; j++)
                    if (list[i].gameObject != list[j].gameObject && Overlap(list[i], list[j])) now.Add((list[i], list[j]));
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                if (a.isTrigger || b.isTrigger)
                {
                    Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                    Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                }
                else
                {
                    Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b });
                    Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a });
                }
            }
            touching.Clear();
            touching.UnionWith(now);
        }
    }

    public class Collider : Component { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            return false;
        }
    }
}
