/*
 * Tracks the furious state from GameStateFuriousEvent, where a nonzero Arg0 means on. While the
 * state is on, it stamps ExtraDamagePercent onto each bullet before it fires.
 */
using UnityEngine;


using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;


using Code.Core;
using Assets.Code.Utils;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillFuriousAddDamage : SpecialSkillBase
    {
        public int ExtraDamagePercent;

        private bool _isFurious;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GameStateFuriousEvent)
                return EventResult.NotConcern;

            this._isFurious = args.Arg0 != 0;

            return EventResult.Handle;
        }

        public override void BeforeBulletFire(global::Code.Gun.Bullet.Bullet bullet)
        {
            // Outside the furious state, the bullet's own ExtraDamagePercent is left untouched.
            if (_isFurious)
            {
                bullet.ExtraDamagePercent = ExtraDamagePercent;
            }
        }
    }
}
