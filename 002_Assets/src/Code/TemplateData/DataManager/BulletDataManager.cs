/*
 * Reads the bullet table into a dictionary keyed by BulletId. Get returns that id's row, or null
 * when the id is absent or the table has not been loaded.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class BulletDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, BulletTemplateData> _dataDictionary = new Dictionary<int, BulletTemplateData>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = BulletTemplateData.ParseFromCsv(reader);
                // A repeated BulletId overwrites the earlier row instead of throwing.
                _dataDictionary[data.BulletId] = data;
            }
            Logger.LogFormat("load bullet num={0}", _dataDictionary.Count);
        }

        public BulletTemplateData Get(int bulletId)
        {
            BulletTemplateData data;
            _dataDictionary.TryGetValue(bulletId, out data);
            return data;
        }
    }
}
