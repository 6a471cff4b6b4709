/*
 * Skill that reports every event as NotConcern and overrides nothing else.
 */
using UnityEngine;
using Code.Gun;
using Code.Gun.Bullet;
using Assets.Code.Core;
using Code.Core;

namespace Assets.Code.Gun.SpecialSkill
{
    class SkillNothing : SpecialSkillBase
    {
        public override EventResult CheckEvent(GlobalEvent e, GlobalEventArgs args)
        {
            return EventResult.NotConcern;
        }
    }
}
