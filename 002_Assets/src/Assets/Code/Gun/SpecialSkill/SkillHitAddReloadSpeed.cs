/*
 * Raises the gun's reload speed bonus each time a destroyed bullet is reported with a positive
 * Arg0, up to MaxPercent. Everything it added is removed when a reload finishes or the skill is
 * destroyed. _addRate tracks only this skill's share, so a reset subtracts that share rather than
 * zeroing the shared attribute. The gun recalculates its attributes only when the shared value
 * actually changed.
 */
using Assets.Code.Core;
using Assets.Code.Models;
using Code.Gun;
using Code.Gun.Bullet;

namespace Assets.Code.Gun.SpecialSkill
{
    class SkillHitAddReloadSpeed : SpecialSkillBase
    {
        public int AddPercent;
        public int MaxPercent;

        /// <summary>
        /// Running total of increments this skill has applied to the shared ReloadSpeedExtraPercent
        /// since the last reset.
        /// </summary>
        private int _addRate;

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GunBulletDestroy && e != GlobalEvent.GunReloadFinish)
                return EventResult.NotConcern;
            var attr = Gun.SkillManager.SpecialAttribute;
            var originRate = attr[PlayerAttribute.ReloadSpeedExtraPercent];
            if (e == GlobalEvent.GunBulletDestroy)
            {
                if (args.Arg0 > 0)
                {
                    int newVal = originRate;
                    newVal += AddPercent;
                    // The clamp applies to the shared total; for example, origin 25, AddPercent 10
                    // and MaxPercent 30 give newVal 30 and val 5.
                    if (newVal > MaxPercent)
                    {
                        newVal = MaxPercent;
                    }
                    var val = newVal - originRate;
                    // When the total is already at the cap, there is nothing to add, so the viewer
                    // event and recalculation are skipped.
                    if (val == 0)
                        return EventResult.Happen;
                    _addRate += val;
                    attr[PlayerAttribute.ReloadSpeedExtraPercent] += val;
                    if (GameController.Instance.MyGameViewer)
                    {
                        GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitAddReloadSpeed, -1, true, false);
                    }
                    Logger.LogFormat("special skill, add ReloadSpeedExtraPercent, current={0}", newVal);
                }
            }
            else if (e == GlobalEvent.GunReloadFinish)
            {
                // Subtracting only this skill's share leaves any other contributions to the
                // attribute in place.
                attr[PlayerAttribute.ReloadSpeedExtraPercent] -= _addRate;
                _addRate = 0;
                if (GameController.Instance.MyGameViewer)
                {
                    GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitAddReloadSpeed, -1, false, true);
                }
                Logger.LogFormat("special skill, reset ReloadSpeedExtraPercent");
            }
            if (originRate != attr[PlayerAttribute.ReloadSpeedExtraPercent])
            {
                Gun.RecalculateAttribute();
            }

            return EventResult.Happen;
        }

        public override void OnDestroy()
        {

            if (_addRate != 0)
            {
                // Takes this skill's share back out of the shared attribute if the skill goes away
                // in the middle of a bonus.
                Gun.SkillManager.SpecialAttribute[PlayerAttribute.ReloadSpeedExtraPercent] -= _addRate;
                _addRate = 0;
            }

            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitAddReloadSpeed, -1, false, true);
            }
            base.OnDestroy();
        }
    }
}
