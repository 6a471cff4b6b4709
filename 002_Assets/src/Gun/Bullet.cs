/*
 * Models one fired bullet: its template data, damage with critical hits, penetration bookkeeping,
 * impulses on hit bodies and bullet holes. Fire spawns a pooled BaseBulletController pointing back
 * at this Bullet, and its trigger contacts call HitBody. When the summed PenetrationCost reaches
 * the Penetration attribute, HitBody raises NeedDestroyEvent so the controller despawns. Hit
 * instead casts a ray from the gun, flattened to z = 0, through a world point and feeds each
 * rigidbody found to HitBody until penetration runs out. CreateBullet picks the class from the
 * template type, and every construction loads the shared prefabs if needed and reports a bullet
 * use while the game is running.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Utils;
using Code.TemplateData;
using PathologicalGames;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Gun
{
    //表示子弹所能做的操作 打击
    public interface IBullet
    {
        int Damage(HittedController controller);

        void Hit(Vector3 worldPos);
    }

    public class Bullet
    {
        public Code.TemplateData.BulletTemplateData Data;
        
        public event Action<Bullet> NeedDestroyEvent;
        
        public GunController Gun;
        /// <summary>
        /// Counts distinct controllers damaged since the set was last cleared; only Hit clears it.
        /// </summary>
        public int HitCount => _hittedObjectSet.Count;

        /// <summary>
        /// Limits the push direction in ApplyForce to within 30 degrees of straight up.
        /// </summary>
        private const float MaxAngle = 30f;
        /// <summary>
        /// Random jitter of up to ±10 degrees added to the push angle before clamping.
        /// </summary>
        private const float RandomAngle = 10f;
        private const float HitRayDistance = 30f;
        /// <summary>
        /// Running total of PenetrationCost over the controllers this Bullet has damaged, compared
        /// against the Penetration attribute in HitBody.
        /// </summary>
        private int _currentPenetration;
        
        /// <summary>
        /// Keeps one bullet from damaging the same controller twice.
        /// </summary>
        private HashSet<HittedController> _hittedObjectSet = new HashSet<HittedController>();

        /// <summary>
        /// Shared by all Bullet instances and loaded on the first construction.
        /// </summary>
        private static GameObject _bulletPrefab;
        private static GameObject _trailPrefab;
        
        public Bullet(Code.TemplateData.BulletTemplateData data, GunController gun = null)
        {
            Data = data;
            Gun = gun;
            
            if (_bulletPrefab == null)
            {
                _bulletPrefab = ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/BulletAntiField");
            }

            if (_trailPrefab == null)
            {
                _trailPrefab = ResourceCache.Load<GameObject>("Prefabs/ItemPrefabs/ChunkTrail");
            }

            // Usage is reported only when a GameController exists and is in the Running state.
            if (GameController.Instance != null && GameController.Instance.State == GameState.Running)
            {
                GlobalNofitier.Instance.Send(GlobalEvent.BulletUseCountEvent, new GlobalEventArgs()
                {
                    Arg0 = 0,
                });
            }
        }

        public virtual int Damage(HittedController controller, Vector3 hitPoint)
        {
            var totalAttr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute;
            
            //抖动
            controller.Shake();
            
            //基础伤害
            var damage = (int)(Data.Attribute[BulletAttribute.Damage] * (1f + totalAttr.GetPercentValue(PlayerAttribute.BulletDamagePercent)));
            
            //暴击计算
            var isCritical = MyUtils.IsHappen(totalAttr.GetPercentValue(PlayerAttribute.CriticalHitExtraPercent));
            
            // A critical hit doubles the damage, so 125 becomes 250, and the viewer shows the
            // critical effect at the hit point.
            if (isCritical)
            {
                GameController.Instance.MyGameViewer.OnCriticalShot(hitPoint);
                damage *= 2;
            }

            controller.Damage(damage, hitPoint);

            return damage;
        }

        public virtual void Fire(Vector3 bornPosition, Vector3 direction)
        {
            var pool = PoolManager.Pools["BulletShell"];
            // The spawn uses identity rotation; InitForSpawn turns the object to face Direction.
            var go = pool.Spawn(_bulletPrefab, bornPosition, Quaternion.identity);
            
            var controller = go.GetComponent<BaseBulletController>();
            controller.BulletData = this;
            controller.LifeTime = 3f;
            controller.Direction = direction.normalized;
            // NeedHit false keeps the controller's DestroyMe from calling Hit; damage from fired
            // bullets comes only through trigger contacts.
            controller.NeedHit = false;
            controller.InitForSpawn();
        }

        public virtual void Hit(Vector3 worldPos)
        {
            // The ray starts at the gun's x and y with z set to 0 and reaches at most 30 units
            // toward worldPos.
            var gunPosition = new Vector3(Gun.transform.position.x, Gun.transform.position.y, 0);
            var v = worldPos - (Vector3) gunPosition;

            var hits = Physics.RaycastAll(gunPosition, v, HitRayDistance);
            // Clearing the set lets each Hit call damage controllers again, while
            // _currentPenetration keeps accumulating.
            _hittedObjectSet.Clear();
            
            // Hits are handled in the order RaycastAll returns them, which Unity does not sort by
            // distance.
            foreach (var hit in hits)
            {
                if (hit.rigidbody == null)
                    continue;
                
                HitBody(hit.rigidbody, hit.point, out var needDestroy);
                if (needDestroy)
                {
                    break;
                }
            }
        }

        public virtual void HitBody(Rigidbody body, Vector3 hitPoint, out bool needDestroy)
        {
            needDestroy = false;
            // Tag and HittedController are looked up on the root object, so a collider on any
            // child counts as a hit on the whole item.
            var go = body.transform.root.gameObject;
            if (!go.CompareTag("Item"))
            {
                return;
            }

            var controller = go.GetComponent<HittedController>();
            if (controller != null)
            {
                if (_hittedObjectSet.Contains(controller))
                {
                    return;
                }
                
                if (controller.IsDestroy)
                {
                    return;
                }
                
                _hittedObjectSet.Add(controller);
                // The cost is added before damage, so even a controller that ends the bullet still
                // takes its hit.
                _currentPenetration += controller.PenetrationCost;
                
                Damage(controller, hitPoint);

                var splitController = controller as HitSplitItemController;
                if (splitController != null)
                {
                    var hole = splitController.ShowHole(splitController.gameObject);
                    if (hole != null)
                    {
                        // The hole's current position is treated as an offset from the hit point.
                        hole.transform.position = hitPoint + hole.transform.position;
                    }
                }

                // Unity's bool conversion also rejects a Rigidbody that has already been
                // destroyed.
                if (body)
                {
                    ApplyForce(hitPoint, body);
                }

                // More than one distinct controller on the same bullet triggers the double-shot
                // display with the count.
                if (_hittedObjectSet.Count > 1)
                {
                    GameController.Instance.MyGameViewer.OnDoubleShot(hitPoint, _hittedObjectSet.Count);
                }

                // Example: with Penetration 3 and a cost of 1 per item, the third item sets
                // needDestroy, raises the event, and makes Hit stop its loop.
                needDestroy = _currentPenetration >= Data.Attribute[BulletAttribute.Penetration];
                if(needDestroy)
                    NeedDestroyEvent?.Invoke(this);
            }
        }

        void ApplyForce(Vector3 worldPos, Rigidbody body)
        {
            // Scaling the impulse by mass makes the velocity change equal the ObjectGainSpeed
            // value whatever the body's mass.
            var s = body.mass * Data.Attribute.GetPercentValue(BulletAttribute.ObjectGainSpeed);
            var dir = Vector2.up;
            if (Gun != null)
            {
                // Without a Gun the push stays straight up.
                dir = (body.position - Gun.transform.position).normalized;
                // The signed angle from up, plus jitter, is clamped to ±30: a body at 40 degrees
                // with +5 jitter gives 45, which becomes 30.
                var angle = MyUtils.SignAngleBetweenVector2(Vector2.up, dir) + Random.Range(-RandomAngle, RandomAngle);
                if (angle < -MaxAngle || angle > MaxAngle)
                {
                    angle = Mathf.Clamp(angle, -MaxAngle, MaxAngle);
                }

                dir = VectorExtension.Rotate(Vector2.up, -angle);
            }
            
            body.AddForce((Vector3)dir * s, ForceMode.Impulse);
            
            // Adds a random spin whose impulse is at most the same size as the push.
            var moonForce = Random.insideUnitSphere * s;
            body.AddTorque(moonForce, ForceMode.Impulse);
        }


        public static Bullet CreateBullet(Code.TemplateData.BulletTemplateData data, GunController gun = null)
        {
            // Basic and Multi bullets share this class, AntiGravity bullets get their own
            // subclass, and any other type yields null.
            switch (data.Type)
            {
                case BulletType.BasicBullet:
                case BulletType.MultiBullet:
                    return new Bullet(data, gun);
                case BulletType.AntiGravityBullet:
                    return new Code.Gun.AntiGravityBullet(data, gun);
                default:
                    return null;
            }
        }

    }
}
