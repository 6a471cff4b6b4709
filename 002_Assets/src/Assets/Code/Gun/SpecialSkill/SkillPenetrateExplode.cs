/*
 * Before each shot, copies the configured explosive force, damage and penetrate count onto the
 * bullet and logs the count. A BulletPenetrateExplode event is reported as Happen with no further
 * action here.
 */
using UnityEngine;

using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;
using Code.Core;




namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillPenetrateExplode : SpecialSkillBase
    {
        public float ExplosiveForce = 15;
        public int ExplosiveDamage = 60;
        public int ExplosivePenetrateCount = 2;
        public int ExplosiveRange = 200;
        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.BulletPenetrateExplode)
            {
                return EventResult.NotConcern;
            }
            return EventResult.Happen;
        }

        public override void BeforeBulletFire(global::Code.Gun.Bullet.Bullet bullet)
        {
            bullet.ExplosivePenetrateCount = ExplosivePenetrateCount;
            bullet.ExplosiveForce = ExplosiveForce;
            bullet.ExplosiveDamage = ExplosiveDamage;

            Logger.LogFormat("add bullet explosive , penetrate count:{0}", ExplosivePenetrateCount);
        }
    }
}
