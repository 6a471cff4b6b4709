/*
 * Reads the attribute level table into a two-step lookup, first by attribute and then by level. It
 * answers two kinds of query: one level's row, or an attribute's highest configured level. Until
 * Load has filled the dictionary, both queries find nothing.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class AttributeLevelDataManager : CsvTemplateReader
    {
        /// <summary>
        /// 属性 -> 等级 -> 数据
        /// </summary>
        public Dictionary<PlayerAttribute, Dictionary<int, AttributeLevelTemplateData>> DataDictionary = new Dictionary<PlayerAttribute, Dictionary<int, AttributeLevelTemplateData>>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = AttributeLevelTemplateData.ParseFromCsv(reader);
                Dictionary<int, AttributeLevelTemplateData> levels;
                if (!DataDictionary.TryGetValue(data.Attr, out levels))
                {
                    levels = new Dictionary<int, AttributeLevelTemplateData>();
                    DataDictionary.Add(data.Attr, levels);
                }
                // The indexer assignment lets a repeated attribute and level pair keep the later
                // row instead of throwing.
                levels[data.Level] = data;
            }
            Logger.LogFormat("load attribute level, attribute num={0}", DataDictionary.Count);
        }

        public AttributeLevelTemplateData Get(PlayerAttribute attr, int level)
        {
            Dictionary<int, AttributeLevelTemplateData> levels;
            if (!DataDictionary.TryGetValue(attr, out levels))
            {
                return null;
            }
            AttributeLevelTemplateData data;
            // A missing level leaves data null, so both kinds of miss return null.
            levels.TryGetValue(level, out data);
            return data;
        }

        /// <summary>
        /// 属性的最高等级, 没有配置为0
        /// </summary>
        public int GetTopLevel(PlayerAttribute attr)
        {
            Dictionary<int, AttributeLevelTemplateData> levels;
            if (!DataDictionary.TryGetValue(attr, out levels))
            {
                return 0;
            }
            // Because top starts at 0, levels 1, 2 and 5 give 5, while an attribute whose levels
            // are all zero or negative also reports 0.
            var top = 0;
            foreach (var level in levels.Keys)
            {
                if (level > top)
                {
                    top = level;
                }
            }
            return top;
        }
    }
}
