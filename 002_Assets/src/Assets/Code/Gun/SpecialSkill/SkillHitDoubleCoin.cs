/*
 * On each destroyed-bullet event with a nonzero Arg0, rolls Probability to start a timed
 * double-gold buff through the gun's buff manager. The buff's add and remove callbacks set and
 * clear GoldGainDouble, recalculate the gun and inform the viewer. _isBuffOn blocks a new roll
 * while the buff is active.
 */
using UnityEngine;

using Assets.Code.Core;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Utils;
using Assets.Code.Core.Buff;

using Code.Core;
using Assets.Code.Models;

namespace Assets.Code.Gun.SpecialSkill
{
    class SkillHitDoubleCoin : SpecialSkillBase
    {
        public float Probability;
        public float DurationS;

        /// <summary>
        /// One buff item per skill instance, reused for every activation, with this instance's
        /// callbacks attached once.
        /// </summary>
        private BuffItem _buffItem;
        private bool _isBuffOn = false;

        public SkillHitDoubleCoin()
        {
            CreateBuffItem();
        }

        void CreateBuffItem()
        {
            this._buffItem = new BuffItem();
            this._buffItem.Type = "DoubleCoinBuff";
            this._buffItem.OnAddCallback += OnBuffAdd;
            this._buffItem.OnRemoveCallback += OnBuffRemoved;
        }

        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GunBulletDestroy)
            {
                return EventResult.NotConcern;
            }

            if (args.Arg0 == 0 || _isBuffOn || !MyUtils.IsHappen(Probability))
            {
                return EventResult.Handle;
            }

            // The duration is read at trigger time, so a changed DurationS takes effect on the
            // next activation.
            this._buffItem.MaxDuration = DurationS;
            Gun.BuffManager.AddBuff(_buffItem);
           
            return EventResult.Happen;
        }

        public override SpecialSkillBase Clone()
        {
            // MemberwiseClone is shallow and would share _buffItem, whose callbacks point at the
            // original; building a fresh one binds the clone's own handlers.
            var cloned = (SkillHitDoubleCoin)base.MemberwiseClone();
            cloned.CreateBuffItem();
            return cloned;
        }
     
        void OnBuffAdd(BuffItem buff)
        {
            _isBuffOn = true;

            Gun.SkillManager.SpecialAttribute[PlayerAttribute.GoldGainDouble] = 1;
            Gun.RecalculateAttribute();

            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitDoubleCoin, this.DurationS, true, true);
            }
        }

        void OnBuffRemoved(BuffItem buff)
        {
            _isBuffOn = false;
            Gun.SkillManager.SpecialAttribute[PlayerAttribute.GoldGainDouble] = 0;
            Gun.RecalculateAttribute();
            if (GameController.Instance.MyGameViewer)
            {
                GameController.Instance.MyGameViewer.OnSpecialEvent(SpecialSkillBase.Type.HitDoubleCoin, -1, false, true);
            }
        }
    }
}
