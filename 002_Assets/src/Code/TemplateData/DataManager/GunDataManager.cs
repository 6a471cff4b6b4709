/*
 * Reads the gun table into a dictionary keyed by ItemId and serves rows by id, returning null when
 * the id is absent. It also offers GunStatistics, which is built over all the loaded rows.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class GunDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, GunTemplateData> _dataDictionary = new Dictionary<int, GunTemplateData>();

        private GunStatistics _gunStatistics;

        /// <summary>
        /// 所有枪械的统计, 第一次用时计算(需要子弹表)
        /// </summary>
        public GunStatistics GunStatistics
        {
            // The statistics are built on the first access from the dictionary's values and
            // cached, so every later read returns the same instance.
            get { return _gunStatistics ?? (_gunStatistics = new GunStatistics(_dataDictionary.Values)); }
        }

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = GunTemplateData.ParseFromCsv(reader);
                // A repeated ItemId overwrites the earlier row.
                _dataDictionary[data.ItemId] = data;
            }
            Logger.LogFormat("load gun num={0}", _dataDictionary.Count);
        }

        public GunTemplateData Get(int itemId)
        {
            GunTemplateData data;
            _dataDictionary.TryGetValue(itemId, out data);
            return data;
        }
    }
}
