using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Utils;
using Assets.Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillEmitGrenadeBulletWhenShoot : SpecialSkillBase
    {
        public int BulletId;
        public float Probability = 0.1f;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            // Grenade-bullet events are ignored, so grenade shots never trigger this skill
            // themselves.
            if (e != GlobalEvent.BulletUseCountEvent || args.Arg1 == (int)BulletType.GrenadeBullet)
                return EventResult.NotConcern;

            // A failed roll still reports Handle rather than NotConcern.
            if (!MyUtils.IsHappen(Probability))
            {
                return EventResult.Handle;
            }

            Gun.FireBulletWithGunAim(BulletId);

            return EventResult.Happen;
        }
    }
}
