/*
 * One pass over the skill table fills two maps: skill rows by SkillId, and display details by
 * SkillSubId. The lookups connect the two by going from a skill id to its row, then from the row's
 * SkillSubId to the detail.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class PlayerSkillDataManager : CsvTemplateReader
    {
        public Dictionary<int, PlayerSkillTemplateData> DataDictionary = new Dictionary<int, PlayerSkillTemplateData>();

        /// <summary>
        /// 技能种类(SkillSubId) -> 展示信息
        /// </summary>
        private readonly Dictionary<int, SkillTemplateBaseData> _detailDictionary = new Dictionary<int, SkillTemplateBaseData>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = PlayerSkillTemplateData.ParseFromCsv(reader);
                DataDictionary[data.SkillId] = data;
                if (!_detailDictionary.ContainsKey(data.SkillSubId))
                {
                    // The detail is parsed from the same current record, so only the first row of
                    // each SkillSubId supplies it, and later rows' detail columns are ignored.
                    _detailDictionary.Add(data.SkillSubId, SkillTemplateBaseData.ParseFromCsv(reader));
                }
            }
            Logger.LogFormat("load player skill num={0}", DataDictionary.Count);
        }

        public SkillTemplateBaseData GetDetailTemplateData(PlayerSkillTemplateData skillData)
        {
            SkillTemplateBaseData detail;
            _detailDictionary.TryGetValue(skillData.SkillSubId, out detail);
            return detail;
        }

        /// <summary>
        /// This returns null for an unknown skill id; otherwise it returns the detail for that
        /// skill's SkillSubId, which can also be null.
        /// </summary>
        public SkillTemplateBaseData GetDetailTemplateData(int skillId)
        {
            PlayerSkillTemplateData skillData;
            if (!DataDictionary.TryGetValue(skillId, out skillData))
            {
                return null;
            }
            return GetDetailTemplateData(skillData);
        }
    }
}
