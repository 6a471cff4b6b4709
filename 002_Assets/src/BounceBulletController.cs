/*
 * Moves a bullet that reflects off the Wall and Background layers and veers randomly off anything
 * else, counting bounces against the bullet's penetration limit. In fever state it is scaled up
 * with doubled damage. When it is despawned it explodes, then restores its scale, damage bonus,
 * bounce count and hit set so the next spawn starts from the defaults.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Gun;
using Assets.Code.Utils;
using Code.Gun.Bullet;
using Code.Models;
using Code.Settings;
using UnityEngine;

public class BounceBulletController : BaseBulletController
{
    protected int _collideMask;
    private int _bounceCount;
    private HashSet<HittedController> _hittedSet = new HashSet<HittedController>();

    private Vector3 _originalScale;
    private float _extraScale = 1;
    protected override void Awake()
    {
        base.Awake();
        _collideMask = LayerMask.GetMask("Wall", "Background");
        _originalScale = transform.localScale;
       
    }

    protected override void OnTriggerEnter(Collider other)
    {
        // Saved before the base handling and restored after a wall or background bounce, so those
        // bounces leave the remaining lifetime unchanged.
        var lifeTime = LifeTime;
        base.OnTriggerEnter(other);
        // True only when the other object's layer bit is in the Wall or Background mask.
        if (((1<<other.gameObject.layer)&_collideMask)!=0)
        {
            BounceOnSurface(other.transform.up);
            LifeTime = lifeTime;
        }
        else
        {
            // Rotating about Z turns the velocity by a random angle and keeps both its speed and
            // its z component.
            _velocity = Quaternion.Euler(0, 0, Random.Range(0, 360f)) * _velocity;
        }
        
    }

    protected override void OnCollisionEnter(Collision collision)
    {
        var other = collision.collider;
        var lifeTime = LifeTime;
        base.OnCollisionEnter(collision);
        if (((1<<other.gameObject.layer)&_collideMask)!=0)
        {
            BounceOnSurface(other.transform.up);
            LifeTime = lifeTime;
        }
        else
        {
            _velocity = Quaternion.Euler(0, 0, Random.Range(0, 360f)) * _velocity;
        }
    }

    private void BounceOnSurface(Vector3 normal)
    {
        // Mirror reflection v - 2n(v·n): v=(3,-4,0) against n=(0,1,0) gives a dot product of -4
        // and a result of (3,4,0).
        Vector3 reflectVector = _velocity - 2 * normal * Vector3.Dot(_velocity, normal);
        _velocity = reflectVector;
        transform.rotation = Random.rotation;
        if (!Mathf.Approximately(_velocity.z,0))
        {
            Logger.LogFormat("bullet got z speed!, v={0}",_velocity);
        }
        _bounceCount++;
        
        // Every second bounce counts as one penetration, and once the limit is exceeded the bullet
        // is destroyed.
        if(_bounceCount ==2)
        {
            BulletData.CurrentPenetration++;
            if (BulletData.PenetrateExceed())
            {
                DestroyMe();
            }

            _bounceCount = 0;
        }
    }

    public void StartExplode(float time)
    {
        StartCoroutine(WaitForExplode(time));
    }

    private IEnumerator WaitForExplode(float time)
    {
        yield return new WaitForSeconds(time);
        DestroyMe();
    }

    private void Explode()
    {
        GrenadeBullet.ExplosiveDamage((int)(BulletData.Data.Attribute[BulletAttribute.Damage]*Assets.Code.Utils.MyUtils.GetIncreasePercent(BulletData.ExtraDamagePercent)), 15f*_extraScale, transform.position, 2*_extraScale, LayerMask.GetMask("Item", "Bomb"), _hittedSet,BulletData);
        PlayExposiveFx(transform.position,_extraScale);
    }

    protected override void ResetColliderForSpeed(float bulletSpeed)
    {
        NormalLevelModel level = null;
        if (LevelController.Instance)
        {
            level = LevelController.Instance.CurrentLevel;
        }

        if (level !=null && level.IsInFeverState())
        {
            // Integer Random.Range excludes its maximum, so the scale factor is 2 or 3, and the
            // explosion sizes grow by the same factor.
            _extraScale = Random.Range(2, 4);
            transform.localScale *= _extraScale;
            BulletData.ExtraDamagePercent = 100;
        }
        
    }

    protected override void BeforeDespawn()
    {
        // Explode runs before the fields are reset, so it still uses the current hit set and fever
        // scale.
        Explode();
        base.BeforeDespawn();
        transform.localScale = _originalScale;
        BulletData.ExtraDamagePercent = 0;
        _bounceCount = 0;
        _extraScale = 1;
        _hittedSet.Clear();
    }
}
