using System;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Core.PlayerSkill;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Settings;
using Code.TemplateData;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Models
{
    /// <summary>
    /// Holds two attribute sets: _totalAttribute is the recalculated maximum, and _currentAttribute
    /// is the live value that damage and pickups change.
    /// </summary>
    public class PlayerModel
    {
        public FeverModel FeverModel;

        public event Action<PlayerModel> OnDieEvent;

        public event Action<PlayerModel, int> OnScoreChangeEvent;

        public event Action<PlayerModel, int> OnDoubleScoreDeltaChangeEvent;

        public event Action<PlayerModel> OnAttributeRecalculateEvent;

        public event Action<PlayerAttribute, int> OnAttributeUpdate;

        public event Action<int, SkillPackGetLevelTemplateData> OnExpChangeEvent;

        public event Action<int, SkillPackGetLevelTemplateData> OnLevelUpEvent;
        
        public int CurrentHp
        {
            // Reads the live set, so it drops with Damage, while MaxHp reads the recalculated
            // total.
            get { return (int) _currentAttribute[PlayerAttribute.Hp]; }
        }

        public int MaxHp
        {
            get { return (int) _totalAttribute[PlayerAttribute.Hp]; }
        }

        private ObscuredIntAttribute<PlayerAttribute> _totalAttribute = new ObscuredIntAttribute<PlayerAttribute>();

        public ObscuredIntAttribute<PlayerAttribute> TotalAttribute
        {
            get { return _totalAttribute; }
        }

        public ObscuredIntAttribute<PlayerAttribute> CurrentAttribute
        {
            get { return _currentAttribute; }
        }

        private ObscuredIntAttribute<PlayerAttribute> _currentAttribute = new ObscuredIntAttribute<PlayerAttribute>();

        /// <summary>
        /// reach score will get experience
        /// </summary>
        public ObscuredInt Score; //total score

        public ObscuredInt HitCount;

        public ObscuredInt EarnedCoin; //earned coin

        public bool IsReborn = false;

        private bool _isDead;

        private int _exp;

        private int _currentLevel;

        private SkillPackGetLevelTemplateData _currentLevelData;

        private bool _hasSkillPack;

        public int Exp
        {
            get { return _exp; }
        }
        

        public SkillPackGetLevelTemplateData CurrentLevelData
        {
            get { return _currentLevelData; }
        }

        public bool HasSkillPack
        {
            get { return _hasSkillPack; }
            set { _hasSkillPack = value; }
        }

        public ObscuredInt MinEarnerdCoin = 50; //used to calc gun bonus

        public Assets.Code.Core.PlayerSkill.PlayerSkillManager PlayerSkillManager = new Assets.Code.Core.PlayerSkill.PlayerSkillManager();
        
        public void RecalculateAttribute()
        {
            // Zeroing first is required; without it every call would add the level, fever, base
            // and skill values on top of the previous sum.
            _totalAttribute.ResetZero();

            foreach(var attr in GameSettings.Instance.PlayerSaveData.PlayerAttributeLevelData.PlayerAttributeLevel)
            {
                var attributeLevelTemplate = TemplateDataManager.AttributeLevelDataManager.Get(attr.Key, attr.Value);
                // Attribute levels with no template entry add nothing.
                if (attributeLevelTemplate != null)
                {
                    _totalAttribute[attr.Key] += attributeLevelTemplate.TotalValue;
                }
            }
            
            if (FeverModel != null)
            {
                IntAttribute<PlayerAttribute> feverAttribute = FeverModel.GetPlayerAttribute();
                if(feverAttribute != null)
                {
                    _totalAttribute.Add(feverAttribute);
                }
            }
            
            //base attr
            _totalAttribute.Add(GameSettings.Instance.PlayerBaseAttributeConfig.PlayerAttribute);
            _totalAttribute.Add(PlayerSkillManager.SkillAttribute);
            
            // Raised on every recalculation, including the one Reborn triggers.
            InvokeOnAttributeRecalculateEvent();
        }

        public void InvokeOnAttributeRecalculateEvent()
        {
            if (OnAttributeRecalculateEvent != null)
            {
                OnAttributeRecalculateEvent(this);
            }
        }

        public void AddAttributeBy(PlayerAttribute attr,int v)
        {
            CurrentAttribute[attr] += v;
            InvokeAttrUpdate(attr);
        }

        public void UpdateAttributeBy(PlayerAttribute attr,int v)
        {
            CurrentAttribute[attr] = v;
            InvokeAttrUpdate(attr);
        }

        private void InvokeAttrUpdate(PlayerAttribute attr)
        {
            if (OnAttributeUpdate != null)
            {
                OnAttributeUpdate(attr,CurrentAttribute[attr]);
            }
        }

        /// <summary>
        /// Recalculation must run before the copy so the live values start from fresh totals rather
        /// than stale ones.
        /// </summary>
        public void Reborn()
        {
            RecalculateAttribute();
            _currentAttribute.Copy(_totalAttribute);
            
            //GD: if weapon grenade equiped, don't use up free grenade
            var playerSaveData = GameSettings.Instance.PlayerSaveData;
            var equip = playerSaveData.EquipmentData;
            if (!equip.WeaponGrenade.IsUnlock || GameSettings.Instance.PlayerSaveData.EquipmentData.WeaponGrenade.ItemId == 0)
            {
                UpdateAttributeBy(PlayerAttribute.GrenadeCount, 0);
            }
            else
            {
                // Writes back the value just copied from the total, so OnAttributeUpdate listeners
                // still receive the grenade count.
                UpdateAttributeBy(PlayerAttribute.GrenadeCount, CurrentAttribute[PlayerAttribute.GrenadeCount]);
            }
            _isDead = false;
        }

        public void Reset()
        {
            // The skill manager restarts before Reborn, so the SkillAttribute added during
            // recalculation reflects the restarted manager.
            PlayerSkillManager.Restart();
            Score = 0;
            HitCount = 0;
            EarnedCoin = 0;
            _exp = 0;
            _currentLevel = 0;
            // The level data must be set before InvokeExpChangeEvent, which sends it to listeners.
            _currentLevelData = TemplateDataManager.SkillPackGetLevelDataManager.GetLevel(GameController.Instance.LevelType ,_currentLevel);
            _hasSkillPack = false;
            Reborn();
            
            InvokeExpChangeEvent();
        }

        private void InvokeExpChangeEvent()
        {
            if (OnExpChangeEvent != null)
            {
                OnExpChangeEvent(_exp, _currentLevelData);
            }
        }

        /// <summary>
        /// Once dead, further damage is ignored until Reborn clears _isDead. HP is clamped to 0, so
        /// it never stays negative, and OnDieEvent fires only once per life.
        /// </summary>
        public void Damage(int num)
        {
            if (_isDead)
            {
                return;
            }
            
            AddAttributeBy(PlayerAttribute.Hp, -num);
            InvokeAttrUpdate(PlayerAttribute.Hp);

            if (CurrentHp <= 0)
            {
                _currentAttribute[PlayerAttribute.Hp] = 0;
                _isDead = true;
                if (OnDieEvent != null)
                {
                    OnDieEvent(this);
                }
            }
        }

        public void AddExp(int num)
        {
            // Exp is not gained when the level is locked, when there is no level data, at the last
            // level, or while a skill pack is pending.
            if (_currentLevelData != null && !_currentLevelData.IsUnlock)
            {
                return;
            }

            if (_currentLevelData == null)
            {
                return;
            }

            if (_currentLevelData.NextLevel == null)
            {
                return;
            }

            if (_hasSkillPack)
            {
                return;
            }

            _exp += num;
            // A level-up returns at once with exp set to 0. OnExpChangeEvent is not raised on that
            // path, and OnLevelUpEvent carries the new state instead.
            while (_exp >= _currentLevelData.Exp)
            {
                _exp -= _currentLevelData.Exp;
                _currentLevel++;
                _currentLevelData = _currentLevelData.NextLevel;
                OnLevelUp();
                _exp = 0;
                return;
            }

            InvokeExpChangeEvent();
        }

        public void OnGlobalEvent(GlobalEvent e, GlobalEventArgs args)
        {
            if (e != GlobalEvent.GameSkillPackEvent)
                return;

            // Only Arg0 == 0 clears the pending skill pack and lets AddExp work again. OnLevelUp
            // sends this event with Arg0 = 1, which is ignored here.
            if (args.Arg0 == 0)
            {
                _hasSkillPack = false;
                InvokeExpChangeEvent();
            }
        }
        
        private void OnLevelUp()
        {
            Logger.LogFormat("level up, new level={0}, exp={1}", _currentLevel, _exp);

            //gennerate skill pack
            if (GameController.Instance.LevelType != PlayLevelType.SkeetLevel)
            {
                ItemGenerator.Instance.AddAdditionalItem(207, 1);
            }
            // Set before the event is sent, so exp stays blocked until a GameSkillPackEvent with
            // Arg0 == 0 arrives.
            _hasSkillPack = true;
            var args = new GlobalEventArgs();
            args.Arg0 = 1;
            GlobalNofitier.Instance.Send(GlobalEvent.GameSkillPackEvent, args);

            if (OnLevelUpEvent != null)
            {
                OnLevelUpEvent(_exp, _currentLevelData);
            }
        }

        /// <summary>
        /// Example: num 100 with fever x1.5 gives result 150. A 15% bonus adds (int)22.5 = 22,
        /// giving 172, and double score makes it 344. That full total, not the bonus, goes to the
        /// score, the exp and the return value.
        /// </summary>
        public int AddScore(int num)
        {
            //fever mode bounts
            int result = (int)(num * LevelController.Instance.FeverModel.GetScoreBonusMultiple());
            int total = result;
            
            //gun bonus only apply to current gun, skill and magic box bonus
            var currentGun = GameController.Instance.ViewWrapper.CurrentGun;
            
            int bonusPercent = 0;
            bonusPercent += currentGun.SkillManager.ExtraScorePercent;

            bonusPercent += PlayerSkillManager.SpecialSkillManager.ExtraScorePercent;
            
            //apply bonus
            if (bonusPercent > 0)
            {
                // The percent bonus is taken from the fever-scaled result, and the cast truncates.
                total += (int)(result * (bonusPercent / 100f));
            }
            
            //double score effect from _playerModel
            if (LevelController.Instance.CurrentLevel.DoubleScoreEffect.IsOn)
            {
                // Doubling comes after the bonus, so it doubles the bonus too. The event receives
                // the doubled total.
                total += total;
                if (OnDoubleScoreDeltaChangeEvent != null)
                {
                    OnDoubleScoreDeltaChangeEvent(this, total);
                }
            }

            Score += total;
            
            if (OnScoreChangeEvent != null)
            {
                OnScoreChangeEvent(this, Score);
            }

            AddExp(total);

            return total;
        }

        public void Update(float time)
        {
            PlayerSkillManager.Update(time);
        }
    }
}
