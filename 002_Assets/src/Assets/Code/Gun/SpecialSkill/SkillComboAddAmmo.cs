/*
 * On a gun combo event, refunds ammo scaled by the combo length in Arg0 and notifies the game
 * viewer.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;
using Code.Models;

namespace Assets.Code.Gun.SpecialSkill
{
    class SkillComboAddAmmo : SpecialSkillBase
    {
        public float RateFor2Combo;
        public float RateFor3Combo;
        public float RateFor4Combo;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GunShotCombo)
            {
                return EventResult.NotConcern;
            }

            // Any count below 3 falls back to the 2-combo rate; for example, Arg0 = 5 picks
            // RateFor4Combo and Arg0 = 3 picks RateFor3Combo.
            float rate=RateFor2Combo;
            if (args.Arg0 >= 4)
            {
                rate = RateFor4Combo;
            }
            else if (args.Arg0 >= 3)
            {
                rate = RateFor3Combo;
            }
            // A zero rate means this tier gives nothing, so the event is marked handled with no
            // refund or notification.
            if(Mathf.Approximately(rate,0))
            {
                return EventResult.Handle;
            }
            // The refund is the rate times the bullet's ammunition cost, truncated toward zero;
            // for example, 0.5 × 3 gives 1.
            Gun.AddAmmo((int)(rate *Gun.BulletTemplateData.Attribute[BulletAttribute.AmmunitionCost]));
            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(Type.ComboAddAmmo, 3, true, false);
            }
            return EventResult.Happen;
        }
    }
}
