using Assets.Code.Models;
using Code.Models;
using Code.Settings;
using Code.TemplateData;
using PathologicalGames;
using UnityEngine;

namespace Code.Gun.Bullet
{
    /// <summary>
    /// Bullets move by translating the transform each fixed step, not through physics velocity, and
    /// are reused from a spawn pool.
    /// </summary>
    public class BaseBulletController : MonoBehaviour
    {
        public Vector3 Velocity {
            get { return _velocity; }
        }

        public Vector3 Destination;
        
        public Vector3 Direction;

        public bool NeedHit = true;
        
        public float LifeTime = 3;

        public Bullet BulletData;
        protected bool _destroyed = false;

        protected Vector3 _velocity;

        private SpawnPool _spawnPool;
        
        private Assets.Code.Core.GlobalEventArgs _args = new Assets.Code.Core.GlobalEventArgs();

        public AudioClip[] BulletRicochet;

        [Header("爆炸相关")]
        [Space(10)]
        public Transform BlastParticle;

        public float BlastScale = .5f;

        public AudioClip ExplosiveAudio;

        protected Vector3 _particleScale;

        private TrailRenderer _trailRenderer;
        
        protected Rigidbody _body;

        private Vector3 _lastPosition;
        private BoxCollider _collider;
        protected int _raycastLayerMask;

        protected SpawnPool ParticlePool;

        public GameObject TrailPrefab;
        protected Transform TrailParticle;
        private Vector3 _originalLocalScale;
        protected int _wallLayer;

        protected virtual void Awake()
        {
            _trailRenderer = GetComponent<TrailRenderer>();
            _body = GetComponent<Rigidbody>();
            _collider = GetComponent<BoxCollider>();
            _wallLayer = LayerMask.NameToLayer("Wall");
            _raycastLayerMask = LayerMask.GetMask("GunRayCast","Item");
            // The prefab scale is captured once so size bonuses can be reapplied from it on every
            // spawn.
            _originalLocalScale = transform.localScale;
        }

        protected virtual void Start()
        {

        }

        /// <summary>
        /// This runs on every pool spawn. It resets state and subscribes to NeedDestroyEvent, and
        /// OnDisable unsubscribes so reuse does not stack handlers.
        /// </summary>
        public virtual void InitForSpawn()
        {
            if (ParticlePool==null)
            {
                ParticlePool = PoolManager.Pools["Particles"];    
            }
            
            if (_spawnPool==null)
            {
                _spawnPool = PoolManager.Pools["BulletShell"];   
            }

            _destroyed = false;
            
            // Base speed is raised by the player's percent bonus. Example: 50 with a 20% bonus
            // gives 60.
            float bulletSpeed = this.BulletData.Data.Attribute.GetPercentValue(BulletAttribute.Speed) * (100+(int)GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute[PlayerAttribute.BulletSpeedPercent])/100f;

            if (GameController.Instance.LevelType==PlayLevelType.SkeetLevel && GameController.Instance.State==GameState.Running)
            {
                // In a running skeet level the speed is tripled.
                bulletSpeed *= 3;
            }
            
            _velocity = bulletSpeed * Direction;
            this.BulletData.NeedDestroyEvent+=OnNeedDestroy;
            transform.rotation =Quaternion.LookRotation(Direction);
            if (_trailRenderer!=null)
            {
                _trailRenderer.enabled = true;    
                _trailRenderer.widthMultiplier = this.BulletData.Data.Attribute[BulletAttribute.TrailWidth] / 1000f;
                _trailRenderer.time = this.BulletData.Data.Attribute[BulletAttribute.TrailTimeMs] / 1000f;
            }
            
            CreateTrail();
            _lastPosition = transform.position;
            var skillAttribute = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.PlayerSkillManager.SkillAttribute;
            var multiple = skillAttribute[PlayerAttribute.BulletSizeMultiple];
            // The size multiple is a percent increase (50 means 1.5×). Otherwise the original
            // scale is restored so a pooled instance does not keep an earlier size.
            if (multiple>0)
            {
                transform.localScale = _originalLocalScale * ((100f + multiple) / 100f);    
            }
            else
            {
                transform.localScale = _originalLocalScale;
            }
            
            ResetColliderForSpeed(bulletSpeed);
            
            if (GameConfig.Instance.DebugBreak)
            {
                Debug.Break();
            }
            BulletData.Gun.OnBulletSpawned(this);
            
            _particleScale  = Vector3.one * BlastScale;
        }

        protected virtual void CreateTrail()
        {
            if (TrailPrefab!=null)
            {
                TrailParticle = ParticlePool.Spawn(TrailPrefab,transform);
                TrailParticle.localScale = TrailPrefab.transform.localScale;
                TrailParticle.localPosition = Vector3.zero;
            }
        }

        protected virtual void ResetColliderForSpeed(float bulletSpeed)
        {
            if (_collider)
            {
                // The collider is stretched backward to cover the distance travelled in one fixed
                // step, so fast bullets do not pass through thin targets. Example: speed 60 × 0.02
                // s = 1.2 world units, divided by the z scale to get local units.
                var height = bulletSpeed*Time.fixedUnscaledDeltaTime / transform.lossyScale.z;
                _collider.center = new Vector3(0, 0, -height/2);
                _collider.size = new Vector3(1, 1, height);    
            }
        }


        private void OnDisable()
        {
            if (BulletData!=null)
            {
                BulletData.NeedDestroyEvent-=OnNeedDestroy;    
            }
        }

        protected virtual void FixedUpdate()
        {
            float deltaTime = Time.fixedDeltaTime;
            Vector3 offset = (_velocity*deltaTime);
            // Movement continues after destruction until the object is hidden.
            transform.Translate( offset , Space.World);
            if (!_destroyed)
            {
                LifeTime -= deltaTime;
                if (LifeTime<=0)
                {
                    DestroyMe();
                }
            }

            if (GameConfig.Instance.DebugBreak)
            {
                Debug.Break();
            }
        }

        protected virtual void OnHitted()
        {
            if (NeedHit)
            {
                BulletData.Hit(transform.position);
            }
        }
        
        public void DestroyMe()
        {

            // Both lifetime expiry and NeedDestroyEvent call this, so the guard keeps hit and
            // event handling to one run per spawn.
            if (_destroyed)
            {
                return;
            }

            _destroyed = true;
            OnHitted();
            
            if (LevelController.Instance!=null)
            {
               LevelController.Instance.CurrentLevel.OnBulletDestroy(this.BulletData);
               _args.Arg0 = BulletData.HitCount;
                BulletData.Gun.CheckEvent(Assets.Code.Core.GlobalEvent.GunBulletDestroy,_args);
            }

            if (BulletData!=null && BulletData.OneShotKill>0)
            {
                BulletData.Gun.CheckEvent(Assets.Code.Core.GlobalEvent.GunOneShotKill,Assets.Code.Core.GlobalEventArgs.DefaultNothing);
            }
            
            BeforeDespawn();
            
            
            // Hiding waits the trail time and despawn waits twice that (ms/500). Example:
            // TrailTimeMs 300 hides at 0.3 s and despawns at 0.6 s, so the trail can fade first.
            StartCoroutine(Assets.Code.Utils.MyUtils.DelayTask(BulletData.Data.Attribute[BulletAttribute.TrailTimeMs] / 1000f, () => { OnHide();},true));
            _spawnPool.Despawn(transform,BulletData.Data.Attribute[BulletAttribute.TrailTimeMs] / 500f);
        }

        public virtual void OnHide()
        {
            gameObject.SetActive(false);
        }

        protected virtual void BeforeDespawn()
        {
            if (TrailParticle!=null)
            {
                // The trail particle is unparented so it keeps fading in place, and goes back to
                // its pool 2 s later.
                TrailParticle.SetParent(null);
                var emitter = TrailParticle.GetComponent<ParticleSystem>();
                if (emitter != null)
                {
                    emitter.Stop(true);
                } 
                ParticlePool.Despawn(TrailParticle,2f);
                TrailParticle = null;
            }
            this.BulletData.Gun.OnBulletBeforeDespawned(this);
        }

        protected virtual void OnCollisionEnter(Collision collision)
        {
            var other = collision.collider; 
            if (other.gameObject.layer == _wallLayer)
            {
                // Touching a wall does not destroy the bullet at once. It shortens the remaining
                // life to at most 0.1 s.
                if (LifeTime>0.1f)
                {
                    LifeTime = 0.1f;
                }
            }
            
            Transform hitRoot = other.transform.root;
            if (!hitRoot.gameObject.CompareTag("Item"))
            {
                return;
            }
        
            Rigidbody body = other.attachedRigidbody;
            if (body!=null)
            {
                BulletData.HitBody(body,collision.contacts[0].point, out _);
            }
            Logger.Log("on collision enter item "+hitRoot.name);
            // There is a fixed 10% ricochet chance. The new velocity uses base speed only, without
            // the player bonus or skeet multiplier.
            if (Assets.Code.Utils.MyUtils.IsHappen(0.1f))
            {
                Direction = UnityEngine.Random.rotation * Direction;
                _velocity = (BulletData.Data.Attribute.GetPercentValue(BulletAttribute.Speed))*Direction;
                transform.rotation =Quaternion.LookRotation(Direction);
                if(BulletRicochet.Length>0)
                {
                    SoundManager.Instance.PlayRandomSfxOneShot(BulletRicochet);    
                }
                
            }
        }

        protected virtual void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer == _wallLayer)
            {
                if (LifeTime > 0.1f)
                {
                    LifeTime = 0.1f;
                }
            }

            Transform hitRoot = other.transform.root;
            if (!hitRoot.gameObject.CompareTag("Item"))
            {
                return;
            }
            

            
            Rigidbody body = other.attachedRigidbody;
            Logger.Log("on trigger enter item "+hitRoot.name);

            if (body!=null)
            {
                Vector3 position = transform.position;
                bool needDestroy = false;
                
                // Outside the Running state the hit point is taken from a raycast. The ray starts
                // at _lastPosition, which is only set in InitForSpawn, so it starts from the spawn
                // point.
                if (GameController.Instance.State != GameState.Running)
                {
                    if (Physics.Raycast(_lastPosition, transform.position - _lastPosition, out var hit, 500,
                        _raycastLayerMask))
                    {
                        position = hit.point;
                    }
                }

                BulletData.HitBody(body, position, out needDestroy);

            }
            
            // Ricochet chance here comes from the bullet's RicochetProbability attribute, unlike
            // the fixed 10% on collisions.
            if (Assets.Code.Utils.MyUtils.IsHappenPercent(BulletData.Data.Attribute[BulletAttribute.RicochetProbability]))
            {
                Direction = UnityEngine.Random.rotation * Direction;
                _velocity = (BulletData.Data.Attribute.GetPercentValue(BulletAttribute.Speed))*Direction;
                transform.rotation =Quaternion.LookRotation(Direction);
                SoundManager.Instance.PlayRandomSfxOneShot(BulletRicochet);
            }
        }




        private void OnNeedDestroy(Bullet bullet)
        {
            DestroyMe();
        }

        /// <summary>
        /// 生成爆炸等魔法特效
        /// </summary>
        public void PlayExposiveFx(Vector3 position,float extraScaleFactor=1)
        {
            if (BlastParticle!=null)
            {
                var effctPool =  PoolManager.Pools["Particles"];
                var instance = effctPool.Spawn(BlastParticle, position, Quaternion.identity);
                instance.localScale = _particleScale * extraScaleFactor;
            }
            
            // Volume falls off with z-distance from the camera as 10/distance, clamped to 0.2–1.
            // Example: 20 units gives 0.5, and 5 units gives 1.
            SoundManager.Instance.PlaySingleSfxOneShot(ExplosiveAudio,
                Mathf.Clamp(10f / Mathf.Abs(transform.position.z - Camera.main.transform.position.z), 0.2f, 1f));
        }
    }
}
