/*
 * Builds up the shared ShootSpeedIncreasePercent with each destroyed-bullet event whose Arg0 is
 * positive. A nonpositive Arg0 drops the value to zero. Either way the viewer is notified, and gun
 * attributes are recalculated only when the value changed.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;
using Code.Core;
using Assets.Code.Models;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillHitAddShootRate : SpecialSkillBase
    {
        public int AddPercent;
        public int MaxPercent;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GunBulletDestroy)
                return EventResult.NotConcern;

            var attr = Gun.SkillManager.SpecialAttribute;
            var originRate = attr[PlayerAttribute.ShootSpeedIncreasePercent];
            if (args.Arg0 > 0)
            {
                var val = originRate;
                // The gain scales with Arg0; for example, origin 10, AddPercent 5 and Arg0 3 give
                // 25, which is then clamped to MaxPercent if it is higher.
                val += AddPercent * args.Arg0;
                if (val > MaxPercent)
                {
                    val = MaxPercent;
                }
                attr[PlayerAttribute.ShootSpeedIncreasePercent] = val;
                if (GameController.Instance.MyGameViewer)
                {
                    GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitAddShootRate, -1, true, false);
                }
                Logger.LogFormat("special skill, add shoot rate, current={0}", val);
            }
            else
            {
                // This reset writes zero, so it clears the whole shared value, not just this
                // skill's increments.
                attr[PlayerAttribute.ShootSpeedIncreasePercent] = 0;
                if (GameController.Instance.MyGameViewer)
                {
                    GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitAddShootRate, -1, false, true);
                }
                Logger.LogFormat("special skill, reset shoot rate");
            }

            if(originRate != attr[PlayerAttribute.ShootSpeedIncreasePercent])
            {
                Gun.RecalculateAttribute();
            }

            return EventResult.Happen;
        }
    }
}
