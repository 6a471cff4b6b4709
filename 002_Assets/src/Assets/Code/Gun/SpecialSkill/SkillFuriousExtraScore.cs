/*
 * On each furious state change, sets SkillManager.ExtraScorePercent to this skill's percentage
 * while the state is on and to zero when it ends, then notifies the game viewer.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;
using Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillFuriousExtraScore : SpecialSkillBase
    {
        public int ExtraScorePercent;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GameStateFuriousEvent)
                return EventResult.NotConcern;
            Logger.LogFormat("furious state change: {0}", args.Arg0);
            bool isEnable = args.Arg0 != 0;
            SkillManager.ExtraScorePercent = isEnable ? ExtraScorePercent : 0;
            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.FuriousExtraScore, 0, isEnable, false);
            }
            return EventResult.Handle;
        }
    }
}
