// Unity engine stand-in: physics rigid bodies: velocities, forces and torques integrated on each fixed step.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        // Unity's defaults for the settings the game never changes
        private const float AngularDrag = 0.05f;
        private const float MaxAngularVelocity = 7f;

        private float _mass = 1f;
        private bool _useGravity = true;
        private bool _isKinematic;
        private RigidbodyConstraints _constraints;
        [NonSerialized] private Vector3 _velocity;
        [NonSerialized] private Vector3 _angularVelocity;
        [NonSerialized] private Vector3 _pendingAcceleration;
        [NonSerialized] private Vector3 _pendingAngularAcceleration;

        public Vector3 velocity
        {
            get { return _velocity; }
            set { _velocity = value; }
        }

        /// <summary>World space, radians per second.</summary>
        public Vector3 angularVelocity
        {
            get { return _angularVelocity; }
            set { _angularVelocity = value; }
        }

        public float mass
        {
            get { return _mass; }
            set { _mass = Math.Max(value, 1e-7f); }
        }

        public bool useGravity
        {
            get { return _useGravity; }
            set { _useGravity = value; }
        }

        public bool isKinematic
        {
            get { return _isKinematic; }
            set { _isKinematic = value; }
        }

        public RigidbodyConstraints constraints
        {
            get { return _constraints; }
            set { _constraints = value; }
        }

        /// <summary>The body's world position (its transform's).</summary>
        public Vector3 position
        {
            // Read-only here, unlike Unity's Rigidbody.position, which can also be set to move the
            // body.
            get { return transform.position; }
        }

        /// <summary>The center of mass of the body's colliders, in the body's local (unscaled) frame.</summary>
        public Vector3 centerOfMass
        {
            // Read-only here, whereas Unity also lets scripts set centerOfMass; it is always
            // worked out afresh from the body's box and sphere colliders, weighted by volume.
            get { return Quaternion.Inverse(transform.rotation) * (WorldCenterOfMass() - transform.position); }
        }

        internal bool Simulated
        {
            get { return !_isKinematic && !Destroyed && Owner != null && Owner.activeInHierarchy; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force:
                    _pendingAcceleration += force / _mass;
                    break;
                case ForceMode.Acceleration:
                    _pendingAcceleration += force;
                    break;
                // Impulse and VelocityChange alter the velocity at once here, so velocity reads
                // the new value right after the call; in Unity the change only shows in velocity
                // after the next physics step.
                case ForceMode.Impulse:
                    _velocity += force / _mass;
                    break;
                case ForceMode.VelocityChange:
                    _velocity += force;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (_isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force:
                    _pendingAngularAcceleration += ApplyInverseInertia(torque);
                    break;
                case ForceMode.Acceleration:
                    _pendingAngularAcceleration += torque;
                    break;
                case ForceMode.Impulse:
                    _angularVelocity += ApplyInverseInertia(torque);
                    break;
                case ForceMode.VelocityChange:
                    _angularVelocity += torque;
                    break;
            }
        }

        /// <summary>Pushes the body away from the explosion, weaker with distance (linear fall-off to the radius,
        /// measured to the closest point of its colliders); upwardsModifier lowers the apparent explosion point.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            var com = WorldCenterOfMass();
            var closest = com;
            var bestDistance = float.MaxValue;
            foreach (var shape in OwnShapes())
            {
                var p = shape.ClosestPoint(explosionPosition);
                var d = (p - explosionPosition).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    closest = p;
                }
            }
            var distance = (closest - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            var dir = (com - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            if (dir == Vector3.zero) dir = Vector3.up;
            var scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(dir * (explosionForce * scale), mode);
        }

        /// <summary>One fixed step: forces and gravity change the velocities, which move and turn the transform.</summary>
        internal void Integrate(float dt, Vector3 gravity, List<Shape> own)
        {
            var v = _velocity + _pendingAcceleration * dt;
            if (_useGravity) v += gravity * dt;
            var w = (_angularVelocity + _pendingAngularAcceleration * dt) * (1f / (1f + dt * AngularDrag));
            _pendingAcceleration = Vector3.zero;
            _pendingAngularAcceleration = Vector3.zero;
            if (w.sqrMagnitude > MaxAngularVelocity * MaxAngularVelocity) w = w.normalized * MaxAngularVelocity;
            var c = _constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
            _velocity = v;
            _angularVelocity = w;
            var t = transform;
            var angle = w.magnitude * dt;
            if (angle > 1e-9f)
            {
                var com = own == null ? t.position : CenterOf(own);
                var turn = Quaternion.AngleAxis(angle * Mathf.Rad2Deg, w);
                t.rotation = turn * t.rotation;
                t.position = com + turn * (t.position - com);
            }
            if (v != Vector3.zero) t.position += v * dt;
        }

        /// <summary>Solid colliders belonging to this body (the mass is spread over them by volume).</summary>
        private List<Shape> OwnShapes()
        {
            var shapes = new List<Shape>();
            foreach (var c in Physics.Colliders)
            {
                if (!c.Simulated || c.isTrigger || c.attachedRigidbody != this) continue;
                shapes.Add(Shape.Of(c));
            }
            return shapes;
        }

        private Vector3 WorldCenterOfMass()
        {
            var shapes = OwnShapes();
            return shapes.Count == 0 ? transform.position : CenterOf(shapes);
        }

        private static Vector3 CenterOf(List<Shape> shapes)
        {
            var sum = Vector3.zero;
            var total = 0f;
            foreach (var s in shapes)
            {
                var weight = Math.Max(s.Volume, 1e-9f);
                sum += s.Center * weight;
                total += weight;
            }
            return sum / total;
        }

        /// <summary>Turns a world torque into an angular acceleration with the inertia of the colliders (about the
        /// body's own axes; a body without colliders has unit inertia).</summary>
        private Vector3 ApplyInverseInertia(Vector3 torque)
        {
            var rot = transform.rotation;
            var axes = new[] { rot * Vector3.right, rot * Vector3.up, rot * Vector3.forward };
            var inertia = new[] { 1f, 1f, 1f };
            var shapes = OwnShapes();
            if (shapes.Count > 0)
            {
                var com = CenterOf(shapes);
                var total = 0f;
                foreach (var s in shapes) total += Math.Max(s.Volume, 1e-9f);
                inertia = new[] { 0f, 0f, 0f };
                foreach (var s in shapes)
                {
                    var m = _mass * Math.Max(s.Volume, 1e-9f) / total;
                    var d = s.Center - com;
                    for (var i = 0; i < 3; i++)
                    {
                        var e = axes[i];
                        if (s.IsBox)
                        {
                            for (var k = 0; k < 3; k++)
                            {
                                var h1 = s.HalfOf((k + 1) % 3);
                                var h2 = s.HalfOf((k + 2) % 3);
                                var cos = Vector3.Dot(e, s.Axis(k));
                                inertia[i] += cos * cos * m / 3f * (h1 * h1 + h2 * h2);
                            }
                        }
                        else
                        {
                            inertia[i] += 0.4f * m * s.Radius * s.Radius;
                        }
                        var along = Vector3.Dot(d, e);
                        inertia[i] += m * (d.sqrMagnitude - along * along);
                    }
                }
            }
            // Only the inertia about the body's own three axes is used, with no products of
            // inertia, whereas Unity works from the full inertia tensor and its rotation. A body
            // whose colliders sit off-centre can therefore turn differently here from how it would
            // in Unity.
            var result = Vector3.zero;
            for (var i = 0; i < 3; i++) result += axes[i] * (Vector3.Dot(torque, axes[i]) / Math.Max(inertia[i], 1e-7f));
            return result;
        }

        internal override void OnEngineAttach()
        {
            if (!Physics.Bodies.Contains(this)) Physics.Bodies.Add(this);
        }

        internal override void OnEngineDetach()
        {
            Physics.Bodies.Remove(this);
        }
    }
}
