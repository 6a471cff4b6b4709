// Unity engine stand-in: the physics step: bodies move, overlapping colliders get trigger and collision messages,
// solid contacts are pushed apart and lose their approaching speed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static partial class Physics
    {
        private const float ContactOffset = 0.01f;
        /// <summary>
        /// Every solid pair bounces with this one restitution, unlike Unity, which takes bounciness
        /// from the colliders' physic materials, whose default is 0.
        /// </summary>
        private const float Restitution = 0.2f;
        private const float BounceThreshold = 2f;
        /// <summary>
        /// One friction coefficient serves every pair, unlike Unity, which takes friction from the
        /// colliders' physic materials, whose default is 0.6.
        /// </summary>
        private const float Friction = 0.4f;

        private sealed class Pair
        {
            public Collider A;
            public Collider B;
            public bool Trigger;
        }

        private static readonly Dictionary<long, Pair> Pairs = new Dictionary<long, Pair>();
        private static readonly Dictionary<Collider, Vector3> Previous = new Dictionary<Collider, Vector3>(ReferenceEqualityComparer.Instance);

        internal static void Step(float dt)
        {
            var own = new Dictionary<Rigidbody, List<Shape>>(ReferenceEqualityComparer.Instance);
            foreach (var c in Colliders)
            {
                if (!c.Simulated || c.isTrigger) continue;
                var body = c.attachedRigidbody;
                if (body == null || !body.Simulated) continue;
                List<Shape> list;
                if (!own.TryGetValue(body, out list)) own[body] = list = new List<Shape>();
                list.Add(Shape.Of(c));
            }
            foreach (var body in Bodies.ToList())
            {
                List<Shape> list;
                own.TryGetValue(body, out list);
                if (body.Simulated) body.Integrate(dt, Gravity, list);
            }
            var shapes = new List<Shape>();
            var byCollider = new Dictionary<Collider, Shape>(ReferenceEqualityComparer.Instance);
            var byBody = new Dictionary<Rigidbody, List<Shape>>(ReferenceEqualityComparer.Instance);
            foreach (var c in Colliders)
            {
                if (!c.Simulated) continue;
                var s = Shape.Of(c);
                // where the shape was a step ago: scripts move kinematic and static colliders, velocity moves bodies
                // (so a body that a script puts somewhere else is not swept there)
                Vector3 previous;
                var known = Previous.TryGetValue(c, out previous);
                s.Trigger = c.isTrigger;
                s.Dynamic = !ReferenceEquals(s.Body, null) && !s.Body.isKinematic;
                s.Previous = !known ? s.Center : s.Dynamic ? s.Center - s.Body.velocity * dt : previous;
                s.Velocity = s.Dynamic ? s.Body.velocity : dt > 0f ? (s.Center - s.Previous) / dt : Vector3.zero;
                s.BoundCenter = (s.Center + s.Previous) * 0.5f;
                s.BoundRadius = s.Radius + (s.Center - s.Previous).magnitude * 0.5f + ContactOffset;
                shapes.Add(s);
                byCollider[c] = s;
                if (!ReferenceEquals(s.Body, null))
                {
                    List<Shape> list;
                    if (!byBody.TryGetValue(s.Body, out list)) byBody[s.Body] = list = new List<Shape>();
                    list.Add(s);
                }
            }
            // sweep and prune along x, then bounding spheres of each shape's path this step
            shapes.Sort((p, q) => (p.BoundCenter.x - p.BoundRadius).CompareTo(q.BoundCenter.x - q.BoundRadius));
            var events = new List<Action>();
            var found = new Dictionary<long, Pair>();
            for (var i = 0; i < shapes.Count; i++)
            {
                var a = shapes[i];
                var maxX = a.BoundCenter.x + a.BoundRadius;
                for (var j = i + 1; j < shapes.Count; j++)
                {
                    var b = shapes[j];
                    if (b.BoundCenter.x - b.BoundRadius > maxX) break;
                    var reach = a.BoundRadius + b.BoundRadius;
                    if ((a.BoundCenter - b.BoundCenter).sqrMagnitude > reach * reach) continue;
                    bool trigger;
                    if (!Interacts(a, b, out trigger)) continue;
                    var key = PairKey(a.Collider, b.Collider);
                    if (Ignored.Contains(key)) continue;
                    Contact contact;
                    Shape mover = null;
                    var moverAt = Vector3.zero;
                    if (!Shape.Overlap(a, b, trigger ? 0f : ContactOffset, out contact))
                    {
                        if (!Shape.Sweep(a, b, out contact, out mover, out moverAt)) continue;
                    }
                    Pair old;
                    var isNew = !Pairs.TryGetValue(key, out old) || old.Trigger != trigger;
                    found[key] = new Pair { A = a.Collider, B = b.Collider, Trigger = trigger };
                    if (trigger)
                    {
                        // Triggers get only OnTriggerEnter here and OnTriggerExit below, unlike
                        // Unity, which also sends OnTriggerStay on each step while the pair
                        // overlaps.
                        if (isNew) events.Add(TriggerEvent("OnTriggerEnter", a.Collider, b.Collider));
                        continue;
                    }
                    var va = a.Velocity;
                    var vb = b.Velocity;
                    var impulse = Resolve(a, b, contact, mover, moverAt, byBody);
                    // Solid pairs get only OnCollisionEnter, unlike Unity, which also sends
                    // OnCollisionStay while the pair touches and OnCollisionExit when it parts.
                    if (isNew) events.Add(CollisionEvent(a, b, contact, impulse, va, vb));
                }
            }
            // a trigger pair that still could meet but no longer overlaps has been left (disabled, deactivated,
            // destroyed or ignored colliders drop out silently, as in Unity)
            foreach (var p in Pairs)
            {
                if (!p.Value.Trigger || found.ContainsKey(p.Key) || Ignored.Contains(p.Key)) continue;
                Shape a, b;
                bool trigger;
                if (!byCollider.TryGetValue(p.Value.A, out a) || !byCollider.TryGetValue(p.Value.B, out b)) continue;
                if (!Interacts(a, b, out trigger) || !trigger) continue;
                events.Add(TriggerEvent("OnTriggerExit", p.Value.A, p.Value.B));
            }
            Pairs.Clear();
            foreach (var p in found) Pairs[p.Key] = p.Value;
            Previous.Clear();
            foreach (var s in shapes) Previous[s.Collider] = s.Center;
            foreach (var e in events) e();
        }

        /// <summary>Unity's rules: triggers report when either side has a rigidbody; solid pairs collide when a side
        /// has a non-kinematic one. Colliders of one body never meet.</summary>
        private static bool Interacts(Shape a, Shape b, out bool trigger)
        {
            trigger = a.Trigger || b.Trigger;
            if (ReferenceEquals(a.Body, null) && ReferenceEquals(b.Body, null)) return false;
            if (ReferenceEquals(a.Body, b.Body)) return false;
            return trigger || a.Dynamic || b.Dynamic;
        }

        private static float InverseMass(Shape s)
        {
            return s.Dynamic ? 1f / s.Body.mass : 0f;
        }

        /// <summary>Separates the pair and removes the approaching normal speed (a little bounce above the threshold,
        /// some friction). Returns the impulse applied to A.</summary>
        private static Vector3 Resolve(Shape a, Shape b, Contact c, Shape mover, Vector3 moverAt, Dictionary<Rigidbody, List<Shape>> byBody)
        {
            var ia = InverseMass(a);
            var ib = InverseMass(b);
            var sum = ia + ib;
            if (sum <= 0f) return Vector3.zero;
            var n = c.Normal;
            if (mover != null)
            {
                // a fast body that went through: put it back where it touched
                if (mover.Dynamic) MoveBody(mover.Body, moverAt - mover.Center, byBody);
            }
            else if (c.Depth > 0f)
            {
                if (ia > 0f) MoveBody(a.Body, n * (c.Depth * ia / sum), byBody);
                if (ib > 0f) MoveBody(b.Body, -n * (c.Depth * ib / sum), byBody);
            }
            var rel = a.Velocity - b.Velocity;
            var vn = Vector3.Dot(rel, n);
            if (vn >= 0f) return Vector3.zero;
            var e = -vn > BounceThreshold ? Restitution : 0f;
            var j = -(1f + e) * vn / sum;
            var impulse = n * j;
            var tangent = rel - n * vn;
            var slide = tangent.magnitude;
            if (slide > 1e-6f) impulse -= tangent / slide * Math.Min(Friction * j, slide / sum);
            if (ia > 0f) SetVelocity(a.Body, a.Body.velocity + impulse * ia, byBody);
            if (ib > 0f) SetVelocity(b.Body, b.Body.velocity - impulse * ib, byBody);
            return impulse;
        }

        private static void MoveBody(Rigidbody body, Vector3 delta, Dictionary<Rigidbody, List<Shape>> byBody)
        {
            body.transform.position += delta;
            foreach (var s in byBody[body]) s.Center += delta;
        }

        private static void SetVelocity(Rigidbody body, Vector3 v, Dictionary<Rigidbody, List<Shape>> byBody)
        {
            body.velocity = v;
            foreach (var s in byBody[body]) s.Velocity = v;
        }

        private static Action TriggerEvent(string message, Collider ca, Collider cb)
        {
            return () =>
            {
                Send(ca, message, cb);
                Send(cb, message, ca);
            };
        }

        private static Action CollisionEvent(Shape a, Shape b, Contact c, Vector3 impulse, Vector3 va, Vector3 vb)
        {
            // Each Collision carries a single contact point, unlike Unity, which can report
            // several contact points for one pair.
            var forA = new Collision
            {
                Other = b.Collider,
                OtherBody = b.Body,
                Contacts = new[] { new ContactPoint { Point = c.Point, Normal = c.Normal } },
                Impulse = impulse,
                RelativeVelocity = vb - va
            };
            var forB = new Collision
            {
                Other = a.Collider,
                OtherBody = a.Body,
                Contacts = new[] { new ContactPoint { Point = c.Point, Normal = -c.Normal } },
                Impulse = -impulse,
                RelativeVelocity = va - vb
            };
            var ca = a.Collider;
            var cb = b.Collider;
            return () =>
            {
                Send(ca, "OnCollisionEnter", forA);
                Send(cb, "OnCollisionEnter", forB);
            };
        }

        /// <summary>Delivers a message to the collider's object and, when it differs, to its rigidbody's object.</summary>
        private static void Send(Collider self, string message, object arg)
        {
            var go = self.gameObject;
            if (go == null) return;
            var body = self.attachedRigidbody;
            if (go.activeInHierarchy) go.Dispatch(message, arg);
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy) body.gameObject.Dispatch(message, arg);
        }
    }
}
