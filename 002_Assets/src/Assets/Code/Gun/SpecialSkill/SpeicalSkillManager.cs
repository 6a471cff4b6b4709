/*
 * Holds the special skills of one owner and passes global events, bullets about to fire and
 * per-frame cooldown updates to each skill, in the order they were added. It also keeps the
 * attributes and extra score percent that skills change, and Clear resets them.
 */
using System.Collections.Generic;
using Assets.Code.Core;
using Code.TemplateData;

namespace Assets.Code.Gun.SpecialSkill
{
    /// <summary>
    /// 特殊技能管理：把事件和子弹交给每个技能，走冷却，收着技能改的属性。
    /// </summary>
    public class SpeicalSkillManager
    {
        private readonly List<SpecialSkillBase> _skills = new List<SpecialSkillBase>();

        /// <summary>
        /// 技能改的属性，枪的管理器用的是枪的SpecialAttribute
        /// </summary>
        public IntAttribute<PlayerAttribute> SpecialAttribute = new IntAttribute<PlayerAttribute>();

        /// <summary>
        /// 额外得分比例，比如：30，就是30%
        /// </summary>
        public int ExtraScorePercent;

        public void Add(SpecialSkillBase skill)
        {
            // This back-reference lets the skill reach this manager's SpecialAttribute and
            // ExtraScorePercent.
            skill.SkillManager = this;
            _skills.Add(skill);
        }

        public void CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            // Adding a skill from inside a handler changes the list during this loop, and List
            // enumeration then throws InvalidOperationException.
            foreach (var skill in _skills)
            {
                // Each skill sees every event, and the EventResult answers are ignored here.
                skill.CheckEvent(e, args);
            }
        }

        public void BeforeBulletFire(global::Code.Gun.Bullet.Bullet bullet)
        {
            foreach (var skill in _skills)
            {
                skill.BeforeBulletFire(bullet);
            }
        }

        public void Update(float deltaTime)
        {
            foreach (var skill in _skills)
            {
                skill.UpdateCd(deltaTime);
            }
        }

        public void Clear()
        {
            foreach (var skill in _skills)
            {
                // OnDestroy runs before the list is cleared, so each running cooldown raises its
                // EndCd first.
                skill.OnDestroy();
            }
            _skills.Clear();
            SpecialAttribute.Clear();
            ExtraScorePercent = 0;
        }
    }
}
