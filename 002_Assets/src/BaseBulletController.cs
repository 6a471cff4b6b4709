/*
 * Moves a pooled bullet object in a straight line each physics step, despawns it on timeout or
 * when its Bullet raises NeedDestroyEvent, and forwards trigger contacts with "Item" objects to
 * that Bullet. Bullet.Fire sets BulletData, LifeTime, Direction and NeedHit before calling
 * InitForSpawn, which needs them to derive velocity and trail settings and to subscribe to the
 * event. OnDisable unsubscribes, so a recycled object does not answer a previous Bullet's event.
 */
using Assets.Code.Utils;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

public class BaseBulletController : MonoBehaviour
{
    public Vector3 Destination;
    public Vector3 Direction;
    public Gun.Bullet BulletData;
    public bool NeedHit = true;
    public float LifeTime = 3f;
    
    private bool _destroyed;
    private Vector3 _velocity;
    private SpawnPool _spawnPool;
    /// <summary>
    /// Static, so the five ricochet clips are loaded by the first instance's Awake and shared by
    /// all bullets.
    /// </summary>
    private static AudioClip[] _bulletRicochet;
    private TrailRenderer _trailRenderer;
    
    private void Awake()
    {
        _spawnPool = PoolManager.Pools["BulletShell"];
        _trailRenderer = GetComponent<TrailRenderer>();
        
        if (_bulletRicochet == null)
        {
            var list = new System.Collections.Generic.List<AudioClip>();
            list.Add(Assets.Code.Utils.ResourceCache.Load<AudioClip>("Sound/Weapon/ric1"));
            list.Add(Assets.Code.Utils.ResourceCache.Load<AudioClip>("Sound/Weapon/ric2"));
            list.Add(Assets.Code.Utils.ResourceCache.Load<AudioClip>("Sound/Weapon/ric3"));
            list.Add(Assets.Code.Utils.ResourceCache.Load<AudioClip>("Sound/Weapon/ric4"));
            list.Add(Assets.Code.Utils.ResourceCache.Load<AudioClip>("Sound/Weapon/ric5"));
            _bulletRicochet = list.ToArray();
        }
    }

    public void InitForSpawn()
    {
        _destroyed = false;
        // Velocity is the Speed attribute's percent value times Direction, which Fire normalizes.
        _velocity = BulletData.Data.Attribute.GetPercentValue(Gun.BulletAttribute.Speed) * Direction;
        BulletData.NeedDestroyEvent += OnNeedDestroy;
        transform.rotation = Quaternion.LookRotation(Direction);
        _trailRenderer.enabled = true;
        // Trail attributes are stored in thousandths: TrailTimeMs 250 gives a 0.25 s trail.
        _trailRenderer.widthMultiplier = BulletData.Data.Attribute[Gun.BulletAttribute.TrailWidth] / 1000f;
        _trailRenderer.time = BulletData.Data.Attribute[Gun.BulletAttribute.TrailTimeMs] / 1000f;
    }

    void OnDisable()
    {
        // BulletData can be null if the object is disabled before any InitForSpawn.
        if (BulletData != null)
        {
            BulletData.NeedDestroyEvent -= OnNeedDestroy;
        }
    }
    
    void FixedUpdate()
    {
        var dt = Time.fixedDeltaTime;
        transform.Translate(_velocity * dt, Space.World);
        
        if (!_destroyed)
        {
            // The countdown only runs until DestroyMe has been called once.
            LifeTime -= dt;
            if (LifeTime <= 0)
            {
                DestroyMe();
            }   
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
        // DestroyMe can be reached from both the timeout and NeedDestroyEvent; this guard keeps it
        // to one despawn.
        if (_destroyed)
        {
            return;
        }
        
        _destroyed = true;
        OnHitted();
        
        // Deactivating at once stops movement and further triggers; the pool then despawns it
        // after 0.2 s.
        gameObject.SetActive(false);
        _spawnPool.Despawn(transform, 0.2f);
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.transform.root.gameObject.CompareTag("Item"))
            return;

        var body = other.attachedRigidbody;
        if(body != null)
        {
            bool needDestroy;
            // needDestroy is not read here; when penetration runs out the Bullet raises
            // NeedDestroyEvent, which reaches OnNeedDestroy.
            BulletData.HitBody(body, transform.position, out needDestroy);
        }

        // Each contact has a 4% chance to ricochet: Direction gets a random rotation, velocity and
        // facing are recomputed, and a random ricochet clip plays.
        if (MyUtils.IsHappen(0.04f))
        {
            Direction = Random.rotation * Direction;
            _velocity = BulletData.Data.Attribute.GetPercentValue(Gun.BulletAttribute.Speed) * Direction;
            transform.rotation = Quaternion.LookRotation(Direction);
            
            SoundManager.Instance.PlayRandomSfxOneShot(_bulletRicochet);
        }
    }

    void OnNeedDestroy(Gun.Bullet bullet)
    {
        DestroyMe();
    }
}
