// Unity engine stand-in: physics contact reports (Collision, ContactPoint) and query results (RaycastHit).
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 Point;
        internal Vector3 Normal;

        public Vector3 point
        {
            get { return Point; }
        }

        /// <summary>Points from the other collider towards the receiver.</summary>
        public Vector3 normal
        {
            get { return Normal; }
        }
    }

    /// <summary>What OnCollisionEnter receives: the other collider and the contact, seen from the receiver.</summary>
    public class Collision
    {
        internal Collider Other;
        internal Rigidbody OtherBody;
        internal ContactPoint[] Contacts;
        internal Vector3 Impulse;
        internal Vector3 RelativeVelocity;

        public Collider collider
        {
            get { return Other; }
        }

        public Rigidbody rigidbody
        {
            get { return OtherBody; }
        }

        public GameObject gameObject
        {
            get { return OtherBody != null ? OtherBody.gameObject : Other.gameObject; }
        }

        public Transform transform
        {
            get { return OtherBody != null ? OtherBody.transform : Other.transform; }
        }

        public ContactPoint[] contacts
        {
            get { return Contacts; }
        }

        /// <summary>The impulse the contact applied to the receiver.</summary>
        public Vector3 impulse
        {
            get { return Impulse; }
        }

        /// <summary>The other's velocity minus the receiver's, just before the contact.</summary>
        public Vector3 relativeVelocity
        {
            get { return RelativeVelocity; }
        }
    }

    public struct RaycastHit
    {
        internal Collider Collider;
        internal Vector3 Point;
        internal Vector3 Normal;
        internal float Distance;

        public Collider collider
        {
            get { return Collider; }
        }

        public Vector3 point
        {
            get { return Point; }
        }

        public Vector3 normal
        {
            get { return Normal; }
        }

        public float distance
        {
            get { return Distance; }
        }

        public Rigidbody rigidbody
        {
            get { return Collider != null ? Collider.attachedRigidbody : null; }
        }

        /// <summary>The transform of the hit rigidbody, or of the collider when it has none.</summary>
        public Transform transform
        {
            get
            {
                var body = rigidbody;
                if (body != null) return body.transform;
                return Collider != null ? Collider.transform : null;
            }
        }
    }
}
