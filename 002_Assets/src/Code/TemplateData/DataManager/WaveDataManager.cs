/*
 * Groups wave rows by LevelId into lists sorted by WaveId. Get then hands back all waves of a
 * level in order, or null for a level with no rows.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class WaveDataManager : CsvTemplateReader
    {
        private readonly Dictionary<int, List<WaveTemplateData>> _levelWaveDictionary = new Dictionary<int, List<WaveTemplateData>>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = WaveTemplateData.ParseFromCsv(reader);
                List<WaveTemplateData> list;
                if (!_levelWaveDictionary.TryGetValue(data.LevelId, out list))
                {
                    list = new List<WaveTemplateData>();
                    _levelWaveDictionary.Add(data.LevelId, list);
                }
                list.Add(data);
            }
            foreach (var list in _levelWaveDictionary.Values)
            {
                // Sorting happens after all rows are read, so the CSV may list waves in any order:
                // WaveIds read as 3, 1, 2 come out as 1, 2, 3.
                list.Sort((a, b) => a.WaveId - b.WaveId);
            }
            Logger.LogFormat("load wave level num={0}", _levelWaveDictionary.Count);
        }

        /// <summary>
        /// 关卡的所有波次, 按WaveId排序
        /// </summary>
        public List<WaveTemplateData> Get(int level)
        {
            List<WaveTemplateData> list;
            _levelWaveDictionary.TryGetValue(level, out list);
            // The stored list itself is returned, so any change a caller makes to it is seen by
            // every later Get.
            return list;
        }
    }
}
