/*
 * Defines an arrow bullet that loads its own prefab and damages only objects whose root is tagged
 * "Item" and carries a HittedController. Each controller is hit at most once per arrow, tracked in
 * `_hittedObjectSet`. HitBody checks penetration before adding each target's cost, calls Damage,
 * and shows a hole on split items. Damage scales with flight speed, player bonuses and a chance of
 * critical doubling, then updates kill counters.
 */
using UnityEngine;
using Code.TemplateData;
using Code.Gun.Bullet;
using Code.Settings;
using Assets.Code.Core.Window;
using Assets.Code.Models;
using Assets.Code.Utils;

namespace Assets.Code.Gun.Arrow
{
    /// <summary>
    /// 箭矢，带重力，击中后会插在上面。
    /// </summary>
    public class Arrow : global::Code.Gun.Bullet.Bullet
    {
        public Arrow(BulletTemplateData data, GunController gun = null) : base(data, gun)
        {
        }


        protected override GameObject GetBulletPrefab()
        {
            return ResourceCache.Load<GameObject>("Prefabs/BulletPrefabs/BasicArrow");
        }

        /// <summary>
        /// needDestroy reports whether the arrow should be removed, and it stays false for every
        /// early return except the penetration check.
        /// </summary>
        public override void HitBody(Rigidbody body, Vector3 hitPoint, out bool needDestroy) {
            needDestroy = false;
            var root = body.transform.root;
            var go = root.gameObject;
            if (!go.CompareTag("Item")) {
                return;
            }

            var hitController = go.GetComponent<HittedController>();
            // Skipping controllers already in the set stops one arrow from damaging the same
            // target twice as it passes through.
            if (hitController != null && !this._hittedObjectSet.Contains(hitController))
            {
                if (hitController.IsDestroy)
                {
                    return;
                }
                // The limit is checked before this target's cost is added, so the hit that crosses
                // the limit still lands. With a limit of 2 and cost 1 per target, hits three and
                // four bring the count to 3 and 4, and destruction happens on the next new target.
                needDestroy = CurrentPenetration > Data.Attribute[BulletAttribute.Penetration];
                if (needDestroy)
                {
                    return;
                }

                _hittedObjectSet.Add(hitController);

                CurrentPenetration += hitController.PenetrationCost;
                Damage(hitController, hitPoint);

                HitSplitItemController hitSplitItemController = hitController as HitSplitItemController;
                if (hitSplitItemController != null)
                {
                    var hole = hitSplitItemController.ShowHole(hitSplitItemController.gameObject);
                    if (hole != null)
                    {
                        // The hole's current position is used as an offset from the hit point.
                        hole.transform.position = hitPoint + hole.transform.position;
                    }
                }

                // Two or more distinct targets hit by one arrow trigger the multi-hit feedback,
                // passing the target count.
                if (_hittedObjectSet.Count > 1)
                {
                  GameController.Instance.MyGameViewer.OnDoubleShot(hitPoint, _hittedObjectSet.Count);
                }
            }
        }

        public override int Damage(HittedController controller, Vector3 hitPoint) {
            var attr = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.TotalAttribute;
            Vector3 velocity = BulletController.Velocity;
            var speed = velocity.magnitude;
            var baseDamage = 10f;

            // At speed 5 or below the data attributes are ignored and the flat 10 is used. At
            // speed 20, the damage attribute plus a random roll gets 6 added.
            if (speed > 5)
            {
                baseDamage = Data.Attribute[BulletAttribute.Damage] + UnityEngine.Random.Range(0, Data.Attribute[BulletAttribute.DamageRandomRange]) +
                         velocity.magnitude * 0.3f;
            }
            
            Logger.LogFormat("damage velocity={0}", velocity.magnitude);
            // The float result is truncated by the int cast. For example, a base of 26 with a
            // percent value of 0.5 gives 39.
            int damage = (int)(baseDamage * (1 + attr.GetPercentValue(PlayerAttribute.BulletDamagePercent)));
            if (MyUtils.IsHappen(attr.GetPercentValue(PlayerAttribute.CriticalHitExtraPercent)))
            {
                if (GameController.Instance.MyGameViewer != null) {
                    GameController.Instance.MyGameViewer.OnCriticalShot(hitPoint);
                }
                damage *= 2;
            }

            controller.Damage(damage, hitPoint);

            if (controller.GetHp() <= 0)
            {
                KillCount++;
                // A HitCount of 1 marks the kill as coming from the target's first hit.
                if (controller.HitCount == 1)
                {
                    OneShotKill++;
                }
            }

            return damage;
        }
    }
}
