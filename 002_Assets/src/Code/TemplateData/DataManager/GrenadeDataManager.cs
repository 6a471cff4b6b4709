/*
 * Reads the grenade table into a dictionary keyed by ItemId. Get returns that id's row, or null
 * when the id is absent or the table has not been loaded.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class GrenadeDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, GrenadeTemplateData> _dataDictionary = new Dictionary<int, GrenadeTemplateData>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = GrenadeTemplateData.ParseFromCsv(reader);
                // A repeated ItemId overwrites the earlier row instead of throwing.
                _dataDictionary[data.ItemId] = data;
            }
            Logger.LogFormat("load grenade num={0}", _dataDictionary.Count);
        }

        public GrenadeTemplateData Get(int itemId)
        {
            GrenadeTemplateData data;
            _dataDictionary.TryGetValue(itemId, out data);
            return data;
        }
    }
}
