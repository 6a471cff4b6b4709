// Unity engine stand-in: physics scene queries (ray and sphere casts with layer masks), gravity and ignored pairs.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class Physics
    {
        // every layer but "Ignore Raycast" (2)
        private const int DefaultRaycastLayers = ~(1 << 2);

        internal static readonly List<Collider> Colliders = new List<Collider>();
        internal static readonly List<Rigidbody> Bodies = new List<Rigidbody>();
        private static readonly HashSet<long> Ignored = new HashSet<long>();
        private static readonly Vector3 Gravity = new Vector3(0f, -9.81f, 0f);

        /// <summary>
        /// Read-only here and fixed at -9.81 on y, whereas Unity's Physics.gravity can also be set.
        /// </summary>
        public static Vector3 gravity
        {
            get { return Gravity; }
        }

        internal static void Reset()
        {
            Colliders.Clear();
            Bodies.Clear();
            Ignored.Clear();
            Pairs.Clear();
            Previous.Clear();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            if (collider1 == null || collider2 == null) return;
            var key = PairKey(collider1, collider2);
            if (ignore) Ignored.Add(key);
            else Ignored.Remove(key);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(origin, 0f, direction, maxDistance, layerMask, false), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, 0f, direction, maxDistance, layerMask, false).ToArray();
        }

        /// <summary>Sweeps a sphere along the ray; colliders the sphere already overlaps at the origin are skipped.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Nearest(Cast(origin, radius, direction, maxDistance, layerMask, false), out hitInfo);
        }

        /// <summary>Sweeps a sphere along the ray; colliders it overlaps at the origin come first, at distance 0 (with
        /// maxDistance 0 this is an overlap test).</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(origin, radius, direction, maxDistance, layerMask, true).ToArray();
        }

        private static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }

        /// <summary>All colliders on the mask (triggers too) hit by the ray or the swept sphere, nearest first.</summary>
        private static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask, bool overlaps)
        {
            var hits = new List<RaycastHit>();
            var dir = direction.normalized;
            if (dir == Vector3.zero)
            {
                if (!overlaps) return hits;
                dir = Vector3.forward;
                maxDistance = 0f;
            }
            if (maxDistance < 0f) maxDistance = 0f;
            foreach (var shape in QueryShapes(layerMask))
            {
                float t;
                Vector3 normal;
                bool inside;
                if (!shape.Ray(origin, dir, maxDistance, radius, out t, out normal, out inside)) continue;
                if (inside)
                {
                    if (!overlaps) continue;
                    hits.Add(new RaycastHit { Collider = shape.Collider, Point = shape.ClosestPoint(origin), Normal = -dir, Distance = 0f });
                    continue;
                }
                var at = origin + dir * t;
                var point = at;
                if (radius > 0f)
                {
                    point = shape.ClosestPoint(at);
                    var away = at - point;
                    if (away.sqrMagnitude > 1e-10f) normal = away.normalized;
                }
                hits.Add(new RaycastHit { Collider = shape.Collider, Point = point, Normal = normal, Distance = t });
            }
            // Hits are sorted nearest first here, so RaycastAll and SphereCastAll return them in
            // distance order, whereas Unity gives these results in no set order.
            hits.Sort((a, b) => a.Distance.CompareTo(b.Distance));
            return hits;
        }

        private static List<Shape> QueryShapes(int layerMask)
        {
            var shapes = new List<Shape>();
            foreach (var c in Colliders)
            {
                if (!c.Simulated || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                shapes.Add(Shape.Of(c));
            }
            return shapes;
        }

        private static long PairKey(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y)
            {
                var t = x;
                x = y;
                y = t;
            }
            return ((long)x << 32) | (uint)y;
        }
    }
}
