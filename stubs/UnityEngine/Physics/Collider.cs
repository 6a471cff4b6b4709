// Unity engine stand-in: physics colliders (box and sphere), shapes in the object's local space that follow its transform.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;
        private bool _isTrigger;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        /// <summary>The rigidbody on this object or the nearest one on its parents.</summary>
        public Rigidbody attachedRigidbody
        {
            get { return Owner == null ? null : Owner.GetComponentInParent<Rigidbody>(); }
        }

        /// <summary>Takes part in contacts and queries: enabled, on an active live object.</summary>
        internal bool Simulated
        {
            get { return _enabled && !Destroyed && Owner != null && Owner.activeInHierarchy; }
        }

        internal override void OnEngineAttach()
        {
            if (!Physics.Colliders.Contains(this)) Physics.Colliders.Add(this);
        }

        internal override void OnEngineDetach()
        {
            Physics.Colliders.Remove(this);
        }
    }

    public class BoxCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private Vector3 _size = Vector3.one;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }
    }

    public class SphereCollider : Collider
    {
        private Vector3 _center = Vector3.zero;
        private float _radius = 0.5f;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }
    }
}
