/*
 * Reads the achievement table into a public dictionary keyed by AchieveId. Get returns that id's
 * row, or null when the id is absent or the table has not been loaded.
 */
using System.Collections.Generic;
using Assets.Code.TemplateData;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class MyAchievementTemplateManager : CsvTemplateReader
    {
        public Dictionary<int, AchievementTemplate> DictData = new Dictionary<int, AchievementTemplate>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = AchievementTemplate.ParseFromCsv(reader);
                // A repeated AchieveId overwrites the earlier row.
                DictData[data.AchieveId] = data;
            }
            Logger.LogFormat("load achievement num={0}", DictData.Count);
        }

        public AchievementTemplate Get(int achieveId)
        {
            AchievementTemplate data;
            DictData.TryGetValue(achieveId, out data);
            return data;
        }
    }
}
