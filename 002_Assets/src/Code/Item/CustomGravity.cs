using UnityEngine;

namespace Code.Item
{
    /// <summary>
    /// Scales the gravity an item feels (the skeet mode's clay targets fly long); off where plain gravity applies.
    /// Follows the body's useGravity, so fields that lift items lift them too.
    /// </summary>
    public class CustomGravity : MonoBehaviour
    {
        public float GravityScale = 0.5f;

        private Rigidbody _body;

        void Awake()
        {
            _body = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (_body.useGravity)
            {
                _body.AddForce(Physics.gravity * (GravityScale - 1f), ForceMode.Acceleration);
            }
        }
    }
}
