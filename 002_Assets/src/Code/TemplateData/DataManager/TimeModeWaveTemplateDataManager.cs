/*
 * Loads time mode wave rows into a dictionary keyed by Id. A repeated Id keeps the last row, and
 * Get returns null for an id that is not present.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class TimeModeWaveTemplateDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, WaveRandomConfig> _dataDictionary = new Dictionary<int, WaveRandomConfig>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = WaveRandomConfig.ParseFromCsv(reader);
                _dataDictionary[data.Id] = data;
            }
            Logger.LogFormat("load time mode wave num={0}", _dataDictionary.Count);
        }

        public WaveRandomConfig Get(int id)
        {
            WaveRandomConfig data;
            _dataDictionary.TryGetValue(id, out data);
            return data;
        }
    }
}
