/*
 * Ignores all events and instead sets each bullet's PenetrateExtraDamage to the configured value
 * before it fires, logging the amount each time.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;

using Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillPenerateExtraDamage : SpecialSkillBase
    {
        public int PenetrateExtraDamage;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            return EventResult.NotConcern;
        }

        public override void BeforeBulletFire(global::Code.Gun.Bullet.Bullet bullet)
        {
            bullet.PenetrateExtraDamage = PenetrateExtraDamage;
            Logger.LogFormat("add bullet extra damage, {0}", PenetrateExtraDamage);
        }
    }
}
