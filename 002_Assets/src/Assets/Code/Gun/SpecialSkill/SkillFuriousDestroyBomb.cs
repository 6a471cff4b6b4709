/*
 * Records whether the furious state is on (nonzero Arg0) and copies that flag onto every bullet
 * before it fires. Bullets fired outside the state therefore get false.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;

using Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillFuriousDestroyBomb : SpecialSkillBase
    {
        private bool _canDestroyBomb;
        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GameStateFuriousEvent)
                return EventResult.NotConcern;

            this._canDestroyBomb = args.Arg0 != 0;
            return EventResult.Handle;
        }

        public override void BeforeBulletFire(global::Code.Gun.Bullet.Bullet bullet)
        {
            bullet.CanDestroyBomb = _canDestroyBomb;
        }
    }
}
