using System.Collections.Generic;
using Assets.Code.Gun;
using Code.Settings;
using UnityEngine;

namespace Code.Gun.Bullet
{
    /// <summary>
    /// A field that pulls tagged item rigidbodies toward its centre with gravity off. It optionally
    /// damages them on a timer and removes itself when LifeTime runs out.
    /// </summary>
    public class AntiGravityFieldController : MonoBehaviour
    {
        public float LifeTime = 10;

        public float KFactor = 10;

        public float Radius = 3;

        private HashSet<Rigidbody> _rigidBodySet = new HashSet<Rigidbody>();
        
        private List<Rigidbody> _destroyList = new List<Rigidbody>();
        
        private List<HittedController> _destroyControllerList = new List<HittedController>();
        
        private HashSet<HittedController> _itemControllerSet = new HashSet<HittedController>();
        
        public int Damage;

        public float Interval = 0;

        private float _countDown;

        private SphereCollider _collider;

        // Use this for initialization
        void Start()
        {
            _collider = GetComponent<SphereCollider>();
            ResetOnSpawn();
        }

        public void ResetOnSpawn()
        {
            // Uniform scale equals Radius, so the trigger's local size is multiplied by it.
            transform.localScale = Vector3.one * Radius;
        }

        // Update is called once per frame
        void Update()
        {
            // Interval 0 disables damage ticks. _countDown starts at 0, so the first tick fires on
            // the first Update.
            if (Interval > 0 && _countDown >= 0)
            {
                _countDown -= Time.deltaTime;
                if (_countDown <= 0)
                {
                    _countDown = Interval;
                    foreach (var hittedController in _itemControllerSet)
                    {
                        if (hittedController == null)
                        {
                            // Destroyed controllers compare equal to null. They are collected and
                            // removed after the loop because a HashSet cannot change during
                            // foreach.
                            _destroyControllerList.Add(hittedController);
                            continue;
                        }
                        hittedController.Damage( Damage, hittedController.transform.position);
                        if (hittedController.GetHp()<=0)
                        {
                            // Controllers with no HP left are dropped so they take no further
                            // ticks.
                            _destroyControllerList.Add(hittedController);
                        }
                    }
                    if (_destroyControllerList.Count>0)
                    {
                        foreach (var hittedController in _destroyControllerList)
                        {
                            _itemControllerSet.Remove(hittedController);
                        }
                        _destroyControllerList.Clear();
                    }
                }
            }

            // When the game finishes, LifeTime drops to 0 and the next FixedUpdate destroys the
            // field.
            if (LifeTime > 0 && GameController.Instance.State == GameState.Finish)
            {
                LifeTime = 0;
            }
        }

        private void FixedUpdate()
        {
            
            foreach (var rigidbody in _rigidBodySet)
            {
                if (rigidbody == null)
                {
                    _destroyList.Add(rigidbody);
                    continue;
                }
                var offset =  (transform.position - rigidbody.position) ;
                // The pull is proportional to distance from the centre. Example: 2 units away with
                // KFactor 10 gives a force of 20.
                rigidbody.AddForce(offset * KFactor);
                // Gravity is switched off again every step, so anything that turned it back on is
                // overridden while the body stays inside.
                rigidbody.useGravity = false;
            }
            
            if (_destroyList.Count>0)
            {
                foreach (var rigidbody in _destroyList)
                {
                    _rigidBodySet.Remove(rigidbody);
                }
                _destroyList.Clear();
            }
            
            LifeTime -= Time.fixedDeltaTime;
            if (LifeTime <= 0)
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            // Bodies still inside get their gravity back when the field goes away.
            foreach (var rigidbody in _rigidBodySet)
            {
                if (rigidbody == null)
                {
                    continue;
                }
                rigidbody.useGravity = true;
            }
        }

        private void BodyLeave(Rigidbody body)
        {
            body.useGravity = true;
            _rigidBodySet.Remove(body);
            var hittedController = body.GetComponent<HittedController>();
            if (hittedController!=null)
            {
                _itemControllerSet.Remove(hittedController);    
            }
            
        }
        private void BodyEnter(Rigidbody body)
        {
            body.useGravity = false;
            // An entering body keeps only 20% of its velocity.
            body.velocity *= 0.2f;
            _rigidBodySet.Add(body);  
            var hittedController = body.GetComponent<HittedController>();
            if (hittedController!=null)
            {
                _itemControllerSet.Add(hittedController);    
            }
        }


        private void OnTriggerEnter(Collider other)
        {
            Transform hitRoot = other.transform.root;
            if (!hitRoot.CompareTag("Item"))
            {
                return;
            }
            
            // Items on the Bomb layer are never captured.
            if (hitRoot.gameObject.layer==LayerMask.NameToLayer("Bomb"))
            {
                return;
            }
            
            // The root's Rigidbody is the one tracked, so child colliders of one item map to a
            // single entry.
            var body = hitRoot.GetComponent<Rigidbody>();
            BodyEnter(body);
        }


        private void OnTriggerExit(Collider other)
        {
            Transform hitRoot = other.transform.root;
            if (!hitRoot.CompareTag("Item"))
            {
                return;
            }
            
            var body = hitRoot.GetComponent<Rigidbody>();
            BodyLeave(body);
        }
    }
}
