/*
 * Reads the hit item table into a public dictionary keyed by Id. Get returns that id's row, or
 * null when the id is absent or the table has not been loaded.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class HitItemTemplateDataManager : CsvTemplateReader
    {
        public Dictionary<int, HitItemTemplate> DataDictionary = new Dictionary<int, HitItemTemplate>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = HitItemTemplate.ParseFromCsv(reader);
                // A repeated Id overwrites the earlier row instead of throwing.
                DataDictionary[data.Id] = data;
            }
            Logger.LogFormat("load hit item num={0}", DataDictionary.Count);
        }

        public HitItemTemplate Get(int id)
        {
            HitItemTemplate data;
            DataDictionary.TryGetValue(id, out data);
            return data;
        }
    }
}
