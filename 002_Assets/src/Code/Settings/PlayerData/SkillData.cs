/*
 * Stores per-skill unlock and "new" flags keyed by skill id, serialized from a private dictionary.
 * Unlock creates an entry on demand and marks it unlocked and new, and UnsettNew clears the new
 * flag. Queries return false for ids that have no entry. CheckUnlockConditions walks every skill
 * template and unlocks each skill whose condition passes for any of its listed values. Each real
 * state change calls InvokeDataChange, and calls that change nothing skip it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;
using Code.Settings.PlayerData;
using Assets.Code.Utils;

namespace Code.Settings.PlayerData
{
    /// <summary>
    /// Per-skill state; IsNew marks a skill unlocked but not yet acknowledged.
    /// </summary>
    public class SkillSaveInfo
    {
        public bool IsUnlock = false;
        public bool IsNew = false;
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class SkillData : BaseDataSave
    {
        /// <summary>
        /// Private but saved because of JsonProperty; DataDictionary returns this same instance, so
        /// callers can modify it directly.
        /// </summary>
        [JsonProperty()]
        private Dictionary<int, SkillSaveInfo> _dataDictionary = new Dictionary<int, SkillSaveInfo>();

        public Dictionary<int,SkillSaveInfo> DataDictionary
        {
            get { return _dataDictionary; }
        }

        /// <summary>
        /// 解锁哪个
        /// </summary>
        /// <param name="skillId"></param>
        public void Unlock(int skillId)
        {
            SkillSaveInfo currentInfo;
            // An unknown id gets a fresh locked entry, which the next step then unlocks.
            if (!_dataDictionary.TryGetValue(skillId, out currentInfo))
            {
                currentInfo = new SkillSaveInfo();
                currentInfo.IsUnlock = false;
                _dataDictionary.Add(skillId, currentInfo);
            }
            // An already unlocked skill keeps its current IsNew, so unlocking it again does not
            // flag it new again.
            if (!currentInfo.IsUnlock)
            {
                currentInfo.IsUnlock = true;
                currentInfo.IsNew = true;
                InvokeDataChange();
            }
        }

        public bool IsUnlock(int skillId)
        {
            var info = Get(skillId);
            if (info == null)
            {
                return false;
            }
            return info.IsUnlock;
        }

        public SkillSaveInfo Get(int skillId)
        {
            return _dataDictionary.GetOrDefault(skillId);
        }

        public void UnsettNew(int skillId)
        {
            var info = _dataDictionary.GetOrDefault(skillId);
            if (info != null)
            {
                // The flag is cleared only on unlocked skills; for a missing id nothing happens.
                if (info.IsUnlock && info.IsNew)
                {
                    info.IsNew = false;
                    InvokeDataChange();
                }
            }
        }

        public bool IsNew(int skillId)
        {
            var info = Get(skillId);
            if (info == null)
            {
                return false;
            }
            return info.IsNew;
        }

        public bool HasNew()
        {
            // True if any stored skill is still flagged new.
            return _dataDictionary.Any(kv => kv.Value.IsNew);
        }

        public void CheckUnlockConditions()
        {
            foreach (var kv in TemplateDataManager.PlayerSkillDataManager.DataDictionary)
            {
                var data = kv.Value;
                // Skills that are already unlocked are never re-evaluated.
                if (IsUnlock(kv.Key))
                {
                    continue;
                }
                
                // UnlockValue holds '='-separated candidates, e.g. "3=5" checks 3, then 5,
                // stopping at the first that passes; parts that are not integers are skipped.
                var vs = data.UnlockValue.Split('=');
                foreach (var v in vs)
                {
                    int val;
                    if (!int.TryParse(v, out val))
                    {
                        continue;
                    }
                    var ret = UnlockConditionCheck.CheckUnlock(data.UnlockCondition, val,
                            GameSettings.Instance.PlayerSaveData);
                    if (ret)
                    {
                        Unlock(kv.Key);
                        break;
                    }
                }
            }
        }
    }
}
