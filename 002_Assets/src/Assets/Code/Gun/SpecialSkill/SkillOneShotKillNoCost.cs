/*
 * Refunds one clip to the gun when a one-shot kill is reported, then triggers a viewer
 * notification. When the game config grants unlimited clips, the event is reported as not
 * concerning this skill and nothing is refunded.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;

using Code.Core;
using Code.Settings;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillOneShotKillNoCost : SpecialSkillBase
    {
        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GunOneShotKill)
            {
                return EventResult.NotConcern;
            }
            if (GameConfig.Instance.UnlimitedClip)
            {
                return EventResult.NotConcern;
            }
            Logger.LogFormat("special skill one shot skill happend");
            this.Gun.AddClip(1);

            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.OneShotKill, 3, true, false);
            }

            return EventResult.Happen;
        }
    }
}
