using Assets.Code.Core.Window;
using Assets.Code.Utils;
using Code.Gun;
using Code.Gun.Bullet;
using Code.Settings;
using Code.TemplateData;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Gun.Arrow
{
    /// <summary>
    /// Arrow bullet that sticks into walls and live tagged items. It moves itself only while it has
    /// no body or a kinematic one. Each hit root is remembered so it is hit once, and despawn
    /// undoes all parenting.
    /// </summary>
    class BasicArrowController : BaseBulletController
    {
        private bool _isStick = false;
        public Collider ArrowHeadCollider;
        private Vector3 _lastVelocity;

        // all item that this arrow hit on
        protected HashSet<Transform> _penetratedObjects = new HashSet<Transform>();
        protected HashSet<Collider> _ignoredObjects = new HashSet<Collider>();

        /// <summary>
        /// 发射一个的实际初始化。
        /// </summary>
        public override void InitForSpawn()
        {
            // Pooled reuse resets the stuck state and makes the head collider solid again.
            base.InitForSpawn();
            if (_body == null)
            {
                _body = gameObject.AddComponent<Rigidbody>();
            }
            _body.velocity = Velocity;
            _body.angularVelocity = Vector3.zero;
            _isStick = false;
            ArrowHeadCollider.isTrigger = false;
        }

        /// <summary>
        /// Left empty so the arrow's colliders never change with speed.
        /// </summary>
        protected override void ResetColliderForSpeed(float bulletSpeed)
        {
        }

        protected override void FixedUpdate()
        {
            float deltaTime = Time.fixedDeltaTime;
            
            // Recorded before this step's contact callbacks, so StickIntoObject still sees the
            // speed from before impact.
            if (_body != null && !_isStick) {
                 _lastVelocity = _body.velocity;
            }
            
            
            if (!_isStick)
            {
                if (_body == null || _body.isKinematic)
                {
                    // Trapezoid step: the offset uses the average of the old and new velocity.
                    // With Velocity (10,0,0), gravity (0,-9.81,0) and dt 0.02, the new velocity is
                    // (10,-0.196,0) and the move is (0.2,-0.00196,0).
                    Vector3 lastVelocity = Velocity;
                    _velocity = Velocity + Physics.gravity * deltaTime;
                    var offsetVelocity = (lastVelocity + Velocity) / 2 * deltaTime;
                    transform.Translate(offsetVelocity, Space.World);    
                    
                    
                }
            }

           

            if (!_destroyed)
            {
                // Lifetime counts down in fixed steps only while not destroyed. It expires at or
                // below zero.
                LifeTime -= deltaTime;
                if (LifeTime <= 0)
                {
                    DestroyMe();
                }
            }
        }


        protected override void OnCollisionEnter(Collision collision)
        {
            NormalArrowCollision(collision);
        }

        private void ArrowFlyWithObjectCollision(Collision collision)
        {
            Collider collider = collision.collider;
            if (collider.gameObject.layer == _wallLayer)
            {
                Logger.LogFormat("stick into wall on collision");
                StickIntoObject(collision.transform.root);
                return;
            }


            if (_isStick)
            {
                return;
            }

            Transform root = collider.transform.root;
            if (_penetratedObjects.Contains(root)) {
                return;
            }

            var impulse = Velocity.magnitude * _body.mass;
            var angle = Vector3.Angle(Velocity, collision.contacts[0].normal);
            var angle2 = Vector3.Angle(Velocity, collision.impulse);
            var relativeHitPoint = transform.InverseTransformPoint(collision.contacts[0].point);
            
            Logger.LogFormat(
                "on collision enter item {0}, impuls={1}, arrowspeed={2}, lastarrowspeed={6}, masscenter={3}, angle={4}, angle2={5}, rel vel={7}, contact point(rel to arrow)={8}",
                root.gameObject.name, impulse, _body.velocity, _body.centerOfMass, angle, angle2, _lastVelocity, collision.relativeVelocity.magnitude, relativeHitPoint);

            Rigidbody hitedBody = null;
            if (root.gameObject.CompareTag("Item"))
            {
                Rigidbody itemBody = root.GetComponent<Rigidbody>();
                hitedBody = itemBody;
            }
            else
            {
                var arrow = root.GetComponent<BasicArrowController>();
                if (arrow != null && collision.rigidbody!=null)
                {
                    var h = collision.rigidbody.GetComponent<HittedController>();
                    if(h)
                    {
                        hitedBody = collision.rigidbody;
                    }
                }
            }


            if (hitedBody != null && !_penetratedObjects.Contains(root))
            {
                this._velocity *= 0.6f;
                bool dump = false;
                BulletData.HitBody(hitedBody, collision.contacts[0].point, out dump);
                _penetratedObjects.Add(root);
               
               hitedBody.isKinematic = true;
                StartCoroutine(StickObjectIn(Random.Range(0.01f, 0.05f), hitedBody));
                
                
                Logger.LogFormat("masscenter={0}", _body.centerOfMass);
            }

            _velocity = Velocity * 0.8f;
        
        }

        private void NormalArrowCollision(Collision collision)
        {
            Collider collider = collision.collider;
            if (collider.gameObject.layer == _wallLayer)
            {
                StickIntoObject(collision.transform.root);
                return;
            }


            if (_isStick)
            {
                return;
            }

            Transform root = collider.transform.root;
            if (_penetratedObjects.Contains(root)) return;
     
            var impulse = Velocity.magnitude * _body.mass;
            var angle = Vector3.Angle(Velocity, collision.contacts[0].normal);
            var angle2 = Vector3.Angle(Velocity, collision.impulse);
            var relativeHitPoint = transform.InverseTransformPoint(collision.contacts[0].point);
            
            Logger.LogFormat(
                "on collision enter item {0}, impuls={1}, arrowspeed={2}, lastarrowspeed={6}, masscenter={3}, angle={4}, angle2={5}, rel vel={7}, contact point(rel to arrow)={8}",
                root.gameObject.name, impulse, _body.velocity, _body.centerOfMass, angle, angle2, _lastVelocity, collision.relativeVelocity.magnitude, relativeHitPoint);


            if (root.gameObject.CompareTag("Item"))
            {
                Rigidbody itemBody = root.GetComponent<Rigidbody>();
                if (itemBody != null)
                {
                    bool dump;
                    var hitPoint = transform.position;
                    BulletData.HitBody(itemBody, hitPoint, out dump);
                    // The impulse is Velocity times arrow mass times ArrowHitMassMultiple. For
                    // example, a speed of 30, mass 0.1 and multiple 2 give an impulse of 6. The
                    // item's velocity is zeroed first, so the push replaces its old motion.
                    var velocity = Velocity * _body.mass * GameConfig.Instance.ArrowHitMassMultiple;
                    itemBody.velocity = Vector3.zero;
                    itemBody.AddForce(velocity, ForceMode.Impulse);
                    itemBody.AddTorque(velocity, ForceMode.Impulse);
                }


                HittedController hittedController = root.GetComponent<HittedController>();
                // The arrow only sticks into a root with a live HittedController. Otherwise it
                // flies on, slowed.
                if (hittedController != null && !hittedController.IsDestroy)
                {
                    //中箭
                    transform.position = collision.contacts[0].point;
                    StickIntoObject(root);
                }
                else
                {
                    Logger.Log("Stick into object failed " + impulse);
                }
            }

            if (!_isStick)
            {
                // A loose arrow keeps 80% of its speed per new root hit, so 50 becomes 40.
                _velocity = Velocity * 0.8f;
            }

            // The root is recorded even when sticking failed, so further contacts with any
            // collider of it are ignored.
            _penetratedObjects.Add(root);
        }


        IEnumerator StickObjectIn(float time, Rigidbody item)
        {
            ArrowHeadCollider.isTrigger = true;
            _body.isKinematic = true;
            Transform root = item.transform.root;
            root.SetParent(transform);
            yield return new WaitForSeconds(time);
        }

        private void StickIntoObject(Transform obj)
        {

            if(_isStick)
            {
                return;
            }
            // Sticking needs either the last body speed or Velocity to be at least 1. If both are
            // below 1, the arrow stays loose and keeps bouncing.
            if (_lastVelocity.magnitude < 1)
            {
                if (Velocity.magnitude < 1)
                {
                    Logger.LogFormat("speed too low to stick, {0}, {1}", _lastVelocity.magnitude, Velocity.magnitude);
                    return;
                }
            }

            // The flag is set first, so later wall or item contacts return early. The head becomes
            // a trigger and the body kinematic, so physics no longer pushes the arrow out of the
            // target.
            _isStick = true;
            ArrowHeadCollider.isTrigger = true;
            _body.isKinematic = true;
            _velocity = Vector3.zero;

            Logger.LogFormat("arrow speed={0}, last={1}", _body.velocity, _lastVelocity);
            transform.SetParent(obj);
           
        }

        protected override void OnTriggerEnter(Collider other)
        {
           
            // Trigger contacts stick into walls, but tagged items only get HitBody. They are not
            // recorded in _penetratedObjects and do not slow the arrow.
            if (other.gameObject.layer == _wallLayer)
            {
                Logger.LogFormat("stick into wall on trigger");
                StickIntoObject(other.transform.root);
            }


            if (_isStick)
            {
                return;
            }

            Rigidbody targetRigidbody = other.attachedRigidbody;
            if (targetRigidbody == null || !targetRigidbody.gameObject.CompareTag("Item"))
            {
                return;
            }

            if (targetRigidbody != null)
            {
                bool dump;
                var hitPoint = transform.position;
                BulletData.HitBody(targetRigidbody, hitPoint, out dump);
                
            
            }
        }



        /// <summary>
        /// The pooled arrow is returned to a neutral state. Each recorded root is unparented and
        /// made dynamic again, with destroyed ones skipped by the null test. Ignored collisions are
        /// re-enabled, and both sets are cleared for the next spawn.
        /// </summary>
        protected override void BeforeDespawn()
        {
            base.BeforeDespawn();
            transform.SetParent(null);
            _body.isKinematic = false;
            foreach (var obj in _penetratedObjects)
            {
                if(obj == null)
                {
                    continue;
                }
                obj.SetParent(null);
                Rigidbody rigidbody = obj.GetComponent<Rigidbody>();
                if (rigidbody != null)
                {
                    rigidbody.isKinematic = false;
                }
            }

            _penetratedObjects.Clear();

            foreach (var ignoredObject in _ignoredObjects)
            {
                Physics.IgnoreCollision(ignoredObject, ArrowHeadCollider, false);
            }

            _ignoredObjects.Clear();
        }
    }
}
