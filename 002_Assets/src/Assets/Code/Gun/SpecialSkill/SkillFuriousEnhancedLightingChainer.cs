/*
 * Forwards furious state changes to the game viewer as an on/off special event for the enhanced
 * lightning chain, passing 0 as the second argument. It changes no gun or bullet state itself.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;
using Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillFuriousEnhancedLightingChainer : SpecialSkillBase
    {
        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GameStateFuriousEvent)
                return EventResult.NotConcern;

            bool isEnable = args.Arg0 != 0;
            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.FuriousEnhancedLightingChainer, 0, isEnable, false);
            }

            return EventResult.Handle;
        }
    }
}
