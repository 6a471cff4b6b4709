/*
 * This is the base of a gun's special skill. Subclasses answer global events through CheckEvent
 * and may change a bullet in BeforeBulletFire, while the base keeps the cooldown. StartCd sets the
 * time left and raises StartCd. The owning SpeicalSkillManager calls UpdateCd each frame, which
 * counts down and raises EndCd once the time reaches zero. OnDestroy ends a running cooldown
 * early, so listeners still see EndCd.
 */
using System;
using Assets.Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    /// <summary>
    /// 枪支特殊技能，每把枪的技能都从配置里的原型克隆出来。
    /// </summary>
    public abstract class SpecialSkillBase
    {
        /// <summary>
        /// 技能id，就是枪支数据里的SpecialSkillId，也是文字SpecialSkill{id}_*的编号
        /// </summary>
        public enum Type
        {
            ComboAddAmmo = 1,
            ComboAddGrenadeCount = 2,
            OneShotKill = 3,
            HitAddReloadSpeed = 4,
            HitAddShootRate = 5,
            HitDoubleCoin = 6,
            FuriousEnhancedLightingChainer = 7,
            FuriousExtraScore = 8,
            EmitGrenadeBulletWhenShoot = 9,
            FuriousAddDamage = 10,
            FuriousDestroyBomb = 11,
            Nothing = 12,
            PenerateExtraDamage = 13,
            PenetrateExplode = 14,
        }

        public enum CdChangeEvent
        {
            StartCd,
            EndCd,
        }

        public GunController Gun;

        public SpeicalSkillManager SkillManager;

        /// <summary>
        /// 冷却时间，秒
        /// </summary>
        public float CD;

        /// <summary>
        /// 界面挂在技能上的对象，比如技能图标
        /// </summary>
        public object ReservedObject;

        /// <summary>
        /// This is the cooldown time left. Zero means ready, and UpdateCd never leaves it below
        /// zero.
        /// </summary>
        private float _cdLeft;

        public event Action<CdChangeEvent, SpecialSkillBase> OnCdChangeEvent;

        public abstract EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args);

        /// <summary>
        /// 子弹发射前，改子弹的技能在这里改
        /// </summary>
        public virtual void BeforeBulletFire(global::Code.Gun.Bullet.Bullet bullet)
        {
        }

        /// <summary>
        /// 技能被移除时，结束冷却
        /// </summary>
        public virtual void OnDestroy()
        {
            // EndCd is raised only when a cooldown was running, so removing an idle skill sends no
            // event.
            if (IsCoolingDown())
            {
                _cdLeft = 0;
                InvokeCdChange(CdChangeEvent.EndCd);
            }
        }

        public virtual SpecialSkillBase Clone()
        {
            // The clone is shallow. It shares Gun, SkillManager, ReservedObject and the
            // subscribers of OnCdChangeEvent that existed at cloning time with its prototype, but
            // later subscriptions on either one stay separate.
            return (SpecialSkillBase)MemberwiseClone();
        }

        public bool IsCoolingDown()
        {
            return _cdLeft > 0;
        }

        public void StartCd(float cd)
        {
            // A cd of zero or less still raises StartCd but leaves IsCoolingDown false, and
            // UpdateCd returns early, so no EndCd follows.
            _cdLeft = cd;
            InvokeCdChange(CdChangeEvent.StartCd);
        }

        internal void UpdateCd(float deltaTime)
        {
            if (_cdLeft <= 0)
            {
                return;
            }
            // For example, with 0.1 left and a frame of 0.25 the time becomes -0.15. It is clamped
            // to 0 and EndCd is raised once.
            _cdLeft -= deltaTime;
            if (_cdLeft <= 0)
            {
                _cdLeft = 0;
                InvokeCdChange(CdChangeEvent.EndCd);
            }
        }

        private void InvokeCdChange(CdChangeEvent e)
        {
            if (OnCdChangeEvent != null)
            {
                OnCdChangeEvent(e, this);
            }
        }
    }
}
