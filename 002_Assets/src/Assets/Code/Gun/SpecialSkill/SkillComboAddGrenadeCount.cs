/*
 * Grants one grenade when a combo of at least ComboCount hits arrives and the skill is off
 * cooldown. The count is capped at the total grenade attribute plus MaxExtraCount. After granting,
 * the skill notifies the viewer, starts its cooldown and refreshes the grenade display.
 */
using UnityEngine;
using Assets.Code.Core;
using Code.Models;
using Assets.Code.Models;

namespace Assets.Code.Gun.SpecialSkill
{
    public class SkillComboAddGrenadeCount : SpecialSkillBase
    {
        public int MaxExtraCount = 5;

        public int ComboCount = 3;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GunShotCombo)
            {
                return EventResult.NotConcern;
            }

            // Cooldown and short combos still return Handle, which marks the event as seen without
            // any effect.
            if (IsCoolingDown())
            {
                return EventResult.Handle;
            }

            if (args.Arg0 < ComboCount)
            {
                return EventResult.Handle;
            }
            var model = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel;
            // For example, with current 7, total 3 and MaxExtraCount 5, the result is min(8, 8) =
            // 8; once the current count is 8, the cap keeps the result at 8.
            var count = Mathf.Min((int)model.CurrentAttribute[PlayerAttribute.GrenadeCount] +1  ,
                    (int)model.TotalAttribute[PlayerAttribute.GrenadeCount] + MaxExtraCount);
            model.UpdateAttributeBy(PlayerAttribute.GrenadeCount, count);

            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(Type.ComboAddGrenadeCount, this.CD, true, true);
            }
            this.StartCd(this.CD);
            if (GameController.Instance.ViewWrapper)
            {
                GameController.Instance.ViewWrapper.MyViewController.OnGrenadeCountChange();
            }

            return EventResult.Happen;
        }
    }
}
