/*
 * Keeps skeet wave rows in two places, both filled together in OnCsvRead: a dictionary keyed by
 * Id, which Get reads, and a list in file order, which GetRandomOne reads.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class SkeetModeWaveTemplateDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, SkeetWaveConfig> _dataDictionary = new Dictionary<int, SkeetWaveConfig>();
        private readonly List<SkeetWaveConfig> _dataList = new List<SkeetWaveConfig>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = SkeetWaveConfig.ParseFromCsv(reader);
                _dataDictionary[data.Id] = data;
                // The list keeps every row, including rows whose Id repeats, while the dictionary
                // keeps only the last row for each Id; the logged count comes from the dictionary.
                _dataList.Add(data);
            }
            Logger.LogFormat("load skeet wave num={0}", _dataDictionary.Count);
        }

        public SkeetWaveConfig Get(int id)
        {
            SkeetWaveConfig data;
            _dataDictionary.TryGetValue(id, out data);
            return data;
        }

        public SkeetWaveConfig GetRandomOne()
        {
            return _dataList.RandomOne();
        }
    }
}
