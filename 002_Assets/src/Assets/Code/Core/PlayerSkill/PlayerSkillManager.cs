/*
 * Tracks the skills chosen during one game. AddPlayerSkill looks up the skill template and adds
 * its attributes to SkillAttribute. When the template's sub id yields a special skill from
 * GameConfig, the skill is bound to the current gun and handed to SpecialSkillManager, whose
 * cooldowns advance through Update each frame. OnGunSwitch rebinds the special skills, Restart
 * empties everything, and GenerateRandomSkill offers the unlocked skills not chosen yet.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Gun;
using Assets.Code.Gun.SpecialSkill;
using Assets.Code.Utils;
using Code.Settings;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Assets.Code.Core.PlayerSkill
{
    /// <summary>
    /// The skills the player picked from skill packs in this game: each adds its attributes (SkillAttribute) and
    /// its special skill (the template's SkillSubId), which works with the gun in hand.
    /// </summary>
    public class PlayerSkillManager
    {
        public event Action<List<int>> OnPlayerSkillListChangeEvent;

        public event Action<int, SpecialSkillBase> OnSpecialSkillAdd;

        public ObscuredIntAttribute<PlayerAttribute> SkillAttribute = new ObscuredIntAttribute<PlayerAttribute>();

        public SpeicalSkillManager SpecialSkillManager = new SpeicalSkillManager();

        private readonly List<int> _skillList = new List<int>();
        /// <summary>
        /// Holds the same special skills given to SpecialSkillManager, so OnGunSwitch can reach
        /// them to set their gun.
        /// </summary>
        private readonly List<SpecialSkillBase> _specialSkills = new List<SpecialSkillBase>();
        /// <summary>
        /// This is null until the first OnGunSwitch, so a skill added before then starts with no
        /// gun.
        /// </summary>
        private GunController _gun;

        /// <summary>
        /// A new game: no skills.
        /// </summary>
        public void Restart()
        {
            _skillList.Clear();
            _specialSkills.Clear();
            // Clear ends any running cooldowns, which raises EndCd, before the skills are dropped.
            SpecialSkillManager.Clear();
            SkillAttribute.ResetZero();
            // Listeners get an empty list here, so skill displays clear for the new game.
            InvokeSkillListChange();
        }

        public void Update(float deltaTime)
        {
            SpecialSkillManager.Update(deltaTime);
        }

        public void OnGunSwitch(GunController gun)
        {
            _gun = gun;
            foreach (var skill in _specialSkills)
            {
                skill.Gun = gun;
            }
        }

        public void AddPlayerSkill(int skillId)
        {
            PlayerSkillTemplateData template;
            if (!TemplateDataManager.PlayerSkillDataManager.DataDictionary.TryGetValue(skillId, out template))
            {
                Logger.LogErrorFormat("player skill not found, id={0}", skillId);
                return;
            }
            // The id is recorded and its attributes added even when no special skill follows.
            // Nothing checks for a repeat, so adding the same id twice adds its attributes twice.
            _skillList.Add(skillId);
            SkillAttribute.Add(template.Attribute);
            InvokeSkillListChange();

            var skill = GameConfig.Instance.SpecialSkillConfig.CreateById(template.SkillSubId);
            if (skill == null)
            {
                Logger.LogWarningFormat("player skill has no special skill, id={0}, sub id={1}", skillId, template.SkillSubId);
                return;
            }
            // The gun is set before the skill joins the manager, so the skill already has its gun
            // from the first update.
            skill.Gun = _gun;
            SpecialSkillManager.Add(skill);
            _specialSkills.Add(skill);
            if (OnSpecialSkillAdd != null)
            {
                OnSpecialSkillAdd(skillId, skill);
            }
        }

        /// <summary>
        /// The unlocked skills not picked yet in this game, in random order.
        /// </summary>
        public void GenerateRandomSkill(List<int> skillIdList)
        {
            // The caller's list is reused, so any entries it held before are discarded.
            skillIdList.Clear();
            var skillData = GameSettings.Instance.PlayerSaveData.MySkillData;
            foreach (var skillId in TemplateDataManager.PlayerSkillDataManager.DataDictionary.Keys)
            {
                // This leaves out locked skills and skills already chosen; for example, with ids
                // 1, 2 and 3 unlocked and 2 chosen, the offer is 1 and 3.
                if (skillData.IsUnlock(skillId) && !_skillList.Contains(skillId))
                {
                    skillIdList.Add(skillId);
                }
            }
            skillIdList.Shuffle();
        }

        private void InvokeSkillListChange()
        {
            if (OnPlayerSkillListChangeEvent != null)
            {
                // Listeners receive a copy, so changing it cannot alter _skillList.
                OnPlayerSkillListChangeEvent(new List<int>(_skillList));
            }
        }
    }
}
