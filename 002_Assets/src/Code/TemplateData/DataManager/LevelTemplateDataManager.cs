/*
 * Reads the level table into a dictionary keyed by level number. Get returns that level's row, or
 * null for a level that is not configured or before the table is loaded.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class LevelTemplateDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, LevelTemplateData> _dataDictionary = new Dictionary<int, LevelTemplateData>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = LevelTemplateData.ParseFromCsv(reader);
                // A repeated level number overwrites the earlier row instead of throwing.
                _dataDictionary[data.Level] = data;
            }
            Logger.LogFormat("load level num={0}", _dataDictionary.Count);
        }

        public LevelTemplateData Get(int level)
        {
            LevelTemplateData data;
            _dataDictionary.TryGetValue(level, out data);
            return data;
        }
    }
}
