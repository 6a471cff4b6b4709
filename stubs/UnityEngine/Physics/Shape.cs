// Unity engine stand-in: physics geometry: a collider as a world-space sphere or oriented box, ray and sphere casts,
// closest points and overlap tests (sphere-sphere, sphere-box, box-box by separating axes).
using System;

namespace UnityEngine
{
    /// <summary>A contact between shapes A and B: the normal points from B towards A; depth &gt; 0 means penetration.</summary>
    internal struct Contact
    {
        public Vector3 Point;
        public Vector3 Normal;
        public float Depth;
    }

    internal sealed class Shape
    {
        public Collider Collider;
        public Rigidbody Body;
        public bool IsBox;
        public Vector3 Center;
        public float Radius;
        public Vector3 Half;
        public Vector3 AxisX;
        public Vector3 AxisY;
        public Vector3 AxisZ;
        // simulation state of one step
        public Vector3 Previous;
        public bool Trigger;
        public bool Dynamic;
        public Vector3 Velocity;
        public Vector3 BoundCenter;
        public float BoundRadius;

        internal static Shape Of(Collider c)
        {
            var t = c.transform;
            var s = t.lossyScale;
            s = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
            var shape = new Shape { Collider = c, Body = c.attachedRigidbody };
            var box = c as BoxCollider;
            if (box != null)
            {
                var rot = t.rotation;
                shape.IsBox = true;
                shape.Center = t.TransformPoint(box.center);
                shape.Half = Vector3.Scale(s, new Vector3(Math.Abs(box.size.x), Math.Abs(box.size.y), Math.Abs(box.size.z))) * 0.5f;
                shape.AxisX = rot * Vector3.right;
                shape.AxisY = rot * Vector3.up;
                shape.AxisZ = rot * Vector3.forward;
                shape.Radius = shape.Half.magnitude;
                return shape;
            }
            var sphere = (SphereCollider)c;
            shape.Center = t.TransformPoint(sphere.center);
            shape.Radius = Math.Abs(sphere.radius) * Math.Max(s.x, Math.Max(s.y, s.z));
            return shape;
        }

        /// <summary>Radius of a sphere that fits inside the shape (used when the shape is swept).</summary>
        public float InnerRadius
        {
            get { return IsBox ? Math.Min(Half.x, Math.Min(Half.y, Half.z)) : Radius; }
        }

        public float Volume
        {
            get { return IsBox ? 8f * Half.x * Half.y * Half.z : 4f / 3f * Mathf.PI * Radius * Radius * Radius; }
        }

        public Vector3 Axis(int i)
        {
            return i == 0 ? AxisX : i == 1 ? AxisY : AxisZ;
        }

        public float HalfOf(int i)
        {
            return i == 0 ? Half.x : i == 1 ? Half.y : Half.z;
        }

        private static float Component(Vector3 v, int i)
        {
            return i == 0 ? v.x : i == 1 ? v.y : v.z;
        }

        public Vector3 ToLocal(Vector3 p)
        {
            var d = p - Center;
            return new Vector3(Vector3.Dot(d, AxisX), Vector3.Dot(d, AxisY), Vector3.Dot(d, AxisZ));
        }

        public Vector3 FromLocal(Vector3 l)
        {
            return Center + AxisX * l.x + AxisY * l.y + AxisZ * l.z;
        }

        /// <summary>The point of the solid shape closest to p (p itself when inside).</summary>
        public Vector3 ClosestPoint(Vector3 p)
        {
            if (!IsBox)
            {
                var d = p - Center;
                var dist = d.magnitude;
                return dist <= Radius ? p : Center + d * (Radius / dist);
            }
            var l = ToLocal(p);
            return FromLocal(new Vector3(Mathf.Clamp(l.x, -Half.x, Half.x), Mathf.Clamp(l.y, -Half.y, Half.y), Mathf.Clamp(l.z, -Half.z, Half.z)));
        }

        public bool Contains(Vector3 p, float tolerance)
        {
            if (!IsBox) return (p - Center).sqrMagnitude <= (Radius + tolerance) * (Radius + tolerance);
            var l = ToLocal(p);
            return Math.Abs(l.x) <= Half.x + tolerance && Math.Abs(l.y) <= Half.y + tolerance && Math.Abs(l.z) <= Half.z + tolerance;
        }

        /// <summary>Casts a ray (dir normalized), or with inflate &gt; 0 a sphere of that radius, against the shape.
        /// Returns false on a miss; inside is set (with t = 0) when the cast starts overlapping the shape.</summary>
        public bool Ray(Vector3 origin, Vector3 dir, float maxDistance, float inflate, out float t, out Vector3 normal, out bool inside)
        {
            t = 0f;
            normal = -dir;
            inside = false;
            if (!IsBox)
            {
                var r = Radius + inflate;
                var m = origin - Center;
                var c = Vector3.Dot(m, m) - r * r;
                if (c <= 0f)
                {
                    inside = true;
                    return true;
                }
                var b = Vector3.Dot(m, dir);
                if (b > 0f) return false;
                var disc = b * b - c;
                if (disc < 0f) return false;
                t = -b - (float)Math.Sqrt(disc);
                if (t > maxDistance) return false;
                normal = (origin + dir * t - Center) / r;
                return true;
            }
            var lo = ToLocal(origin);
            var ld = new Vector3(Vector3.Dot(dir, AxisX), Vector3.Dot(dir, AxisY), Vector3.Dot(dir, AxisZ));
            var enter = float.NegativeInfinity;
            var exit = float.PositiveInfinity;
            var axis = 0;
            var sign = -1f;
            var outside = false;
            for (var i = 0; i < 3; i++)
            {
                var h = HalfOf(i) + inflate;
                var o = Component(lo, i);
                var d = Component(ld, i);
                if (Math.Abs(o) > h) outside = true;
                if (Math.Abs(d) < 1e-8f)
                {
                    if (Math.Abs(o) > h) return false;
                    continue;
                }
                var t1 = (-h - o) / d;
                var t2 = (h - o) / d;
                var s = -1f;
                if (t1 > t2)
                {
                    var tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                    s = 1f;
                }
                if (t1 > enter)
                {
                    enter = t1;
                    axis = i;
                    sign = s;
                }
                if (t2 < exit) exit = t2;
            }
            if (!outside)
            {
                if (inflate <= 0f || Gap(origin, inflate) <= 0f)
                {
                    inside = true;
                    return true;
                }
                enter = 0f;
            }
            else if (enter > exit || exit < 0f || enter > maxDistance) return false;
            t = enter;
            normal = Axis(axis) * sign;
            if (inflate <= 0f) return true;
            // the grown box has sharp corners where the swept sphere has round ones: advance to the true contact
            for (var k = 0; k < 64; k++)
            {
                var gap = Gap(origin + dir * t, inflate);
                if (gap < 1e-4f) break;
                t += gap;
                if (t > exit || t > maxDistance) return false;
            }
            if (Gap(origin + dir * t, inflate) > 1e-3f) return false;
            var at = origin + dir * t;
            var away = at - ClosestPoint(at);
            if (away.sqrMagnitude > 1e-10f) normal = away.normalized;
            return true;
        }

        /// <summary>How far a sphere of the given radius at p is from touching the shape (negative: overlapping).</summary>
        private float Gap(Vector3 p, float radius)
        {
            return (p - ClosestPoint(p)).magnitude - radius;
        }

        private Vector3 Support(Vector3 dir)
        {
            var p = Center;
            for (var i = 0; i < 3; i++)
            {
                var a = Axis(i);
                p += a * (HalfOf(i) * (Vector3.Dot(a, dir) >= 0f ? 1f : -1f));
            }
            return p;
        }

        private Vector3 Corner(int k)
        {
            return FromLocal(new Vector3((k & 1) == 0 ? -Half.x : Half.x, (k & 2) == 0 ? -Half.y : Half.y, (k & 4) == 0 ? -Half.z : Half.z));
        }

        /// <summary>Tests a against b; false when they are apart by more than margin.</summary>
        internal static bool Overlap(Shape a, Shape b, float margin, out Contact c)
        {
            c = new Contact();
            var reach = a.Radius + b.Radius + margin;
            if ((a.Center - b.Center).sqrMagnitude > reach * reach) return false;
            if (!a.IsBox && !b.IsBox) SphereSphere(a, b, out c);
            else if (!a.IsBox) SphereBox(a.Center, a.Radius, b, out c);
            else if (!b.IsBox)
            {
                SphereBox(b.Center, b.Radius, a, out c);
                c.Normal = -c.Normal;
            }
            else BoxBox(a, b, margin, out c);
            return c.Depth > -margin;
        }

        private static void SphereSphere(Shape a, Shape b, out Contact c)
        {
            var d = a.Center - b.Center;
            var dist = d.magnitude;
            c.Normal = dist > 1e-6f ? d / dist : Vector3.up;
            c.Depth = a.Radius + b.Radius - dist;
            c.Point = b.Center + c.Normal * b.Radius;
        }

        /// <summary>A sphere against a box: the normal points from the box towards the sphere.</summary>
        private static void SphereBox(Vector3 center, float radius, Shape box, out Contact c)
        {
            var l = box.ToLocal(center);
            if (Math.Abs(l.x) > box.Half.x || Math.Abs(l.y) > box.Half.y || Math.Abs(l.z) > box.Half.z)
            {
                var q = box.ClosestPoint(center);
                var d = center - q;
                var dist = d.magnitude;
                c.Normal = dist > 1e-6f ? d / dist : (center - box.Center).normalized;
                c.Depth = radius - dist;
                c.Point = q;
                return;
            }
            var axis = 0;
            var best = float.MaxValue;
            for (var i = 0; i < 3; i++)
            {
                var gap = box.HalfOf(i) - Math.Abs(Component(l, i));
                if (gap < best)
                {
                    best = gap;
                    axis = i;
                }
            }
            c.Normal = box.Axis(axis) * (Component(l, axis) >= 0f ? 1f : -1f);
            c.Depth = radius + best;
            c.Point = center + c.Normal * best;
        }

        private static void BoxBox(Shape a, Shape b, float margin, out Contact c)
        {
            c = new Contact();
            var t = a.Center - b.Center;
            var best = float.MaxValue;
            var bestAxis = Vector3.up;
            for (var k = 0; k < 15; k++)
            {
                Vector3 axis;
                if (k < 3) axis = a.Axis(k);
                else if (k < 6) axis = b.Axis(k - 3);
                else
                {
                    axis = Vector3.Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
                    var len = axis.magnitude;
                    if (len < 1e-4f) continue;
                    axis /= len;
                }
                var ra = a.Half.x * Math.Abs(Vector3.Dot(a.AxisX, axis)) + a.Half.y * Math.Abs(Vector3.Dot(a.AxisY, axis)) + a.Half.z * Math.Abs(Vector3.Dot(a.AxisZ, axis));
                var rb = b.Half.x * Math.Abs(Vector3.Dot(b.AxisX, axis)) + b.Half.y * Math.Abs(Vector3.Dot(b.AxisY, axis)) + b.Half.z * Math.Abs(Vector3.Dot(b.AxisZ, axis));
                var dist = Vector3.Dot(t, axis);
                var overlap = ra + rb - Math.Abs(dist);
                if (overlap < -margin)
                {
                    c.Depth = overlap;
                    return;
                }
                // edge axes win only when clearly better, which keeps face contacts stable
                if (k < 6 ? overlap < best : overlap + 1e-3f < best)
                {
                    best = overlap;
                    bestAxis = dist < 0f ? -axis : axis;
                }
            }
            c.Normal = bestAxis;
            c.Depth = best;
            var sum = Vector3.zero;
            var count = 0;
            for (var k = 0; k < 8; k++)
            {
                var p = a.Corner(k);
                if (b.Contains(p, margin))
                {
                    sum += p;
                    count++;
                }
                p = b.Corner(k);
                if (a.Contains(p, margin))
                {
                    sum += p;
                    count++;
                }
            }
            c.Point = count > 0 ? sum / count : (a.Support(-bestAxis) + b.Support(bestAxis)) * 0.5f;
        }

        /// <summary>Continuous test for shapes that moved a long way in one step: the faster one, as the sphere that
        /// fits inside it, is swept from its previous place (relative to the other) to its current one.</summary>
        internal static bool Sweep(Shape a, Shape b, out Contact c, out Shape mover, out Vector3 moverAtHit)
        {
            c = new Contact();
            mover = null;
            moverAtHit = Vector3.zero;
            var da = a.Center - a.Previous;
            var db = b.Center - b.Previous;
            var rel = da - db;
            var length = rel.magnitude;
            if (length <= Math.Min(a.InnerRadius, b.InnerRadius)) return false;
            var aMoves = da.sqrMagnitude >= db.sqrMagnitude;
            var m = aMoves ? a : b;
            var target = aMoves ? b : a;
            var path = aMoves ? rel : -rel;
            var dir = path / length;
            var start = m.Center - path;
            var mid = start + path * 0.5f;
            var reach = length * 0.5f + m.InnerRadius + target.Radius;
            if ((mid - target.Center).sqrMagnitude > reach * reach) return false;
            float t;
            Vector3 normal;
            bool inside;
            if (!target.Ray(start, dir, length, m.InnerRadius, out t, out normal, out inside)) return false;
            var at = start + dir * t;
            var point = target.ClosestPoint(at);
            var away = at - point;
            if (away.sqrMagnitude > 1e-10f) normal = away.normalized;
            c.Point = point;
            c.Normal = aMoves ? normal : -normal;
            c.Depth = 0f;
            mover = m;
            moverAtHit = at;
            return true;
        }
    }
}
