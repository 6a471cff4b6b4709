/*
 * Groups skill-pack level rows by play type, sorts each group by Level and links each row to the
 * next higher row through NextLevel. IsUnlock is set only by CheckUnlockConditions, which compares
 * the player's owned count from GameSettings with each UnlockValue. It must therefore run after
 * loading, and again whenever that count changes.
 */
using System.Collections.Generic;
using Code.Settings;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class SkillPackGetLevelDataManager : CsvTemplateReader
    {
        private readonly Dictionary<PlayLevelType, List<SkillPackGetLevelTemplateData>> _levelDictionary = new Dictionary<PlayLevelType, List<SkillPackGetLevelTemplateData>>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = SkillPackGetLevelTemplateData.ParseFromCsv(reader);
                List<SkillPackGetLevelTemplateData> list;
                if (!_levelDictionary.TryGetValue(data.PlayType, out list))
                {
                    list = new List<SkillPackGetLevelTemplateData>();
                    _levelDictionary.Add(data.PlayType, list);
                }
                list.Add(data);
            }

            foreach (var list in _levelDictionary.Values)
            {
                // Sorting before linking makes NextLevel point upward: rows read as levels 3, 1, 2
                // become 1, 2, 3, which links 1 to 2 and 2 to 3. The highest level keeps NextLevel
                // null.
                list.Sort((a, b) => a.Level - b.Level);
                for (var i = 0; i < list.Count - 1; i++)
                {
                    list[i].NextLevel = list[i + 1];
                }
            }
            Logger.LogFormat("load skill pack level, play type num={0}", _levelDictionary.Count);
        }

        /// <summary>
        /// 模式的所有等级, 从低到高
        /// </summary>
        public List<SkillPackGetLevelTemplateData> GetLevelsForPlayType(PlayLevelType type)
        {
            List<SkillPackGetLevelTemplateData> list;
            _levelDictionary.TryGetValue(type, out list);
            return list;
        }

        public SkillPackGetLevelTemplateData GetLevel(PlayLevelType type, int level)
        {
            var list = GetLevelsForPlayType(type);
            if (list == null)
            {
                return null;
            }
            // Returns null both for an unknown play type and when no row in that play type's list
            // has this level.
            return list.Find(data => data.Level == level);
        }

        /// <summary>
        /// 按拥有的枪数开放等级
        /// </summary>
        public void CheckUnlockConditions()
        {
            var ownedCount = GameSettings.Instance.PlayerSaveData.ProductData.OwnedCount;
            foreach (var list in _levelDictionary.Values)
            {
                foreach (var data in list)
                {
                    // For example, with 3 guns owned, a row with UnlockValue 3 unlocks and a row
                    // with UnlockValue 5 stays locked.
                    data.IsUnlock = ownedCount >= data.UnlockValue;
                }
            }
        }
    }
}
