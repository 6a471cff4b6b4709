/*
 * Holds one skeet mode stage: its id and an equivalent level, and how many items are thrown and
 * from which drop box. It also holds the item and wave intervals, the burst count range, the spawn
 * positions, the hits needed to pass and two award lists.
 */
using System.Collections.Generic;
using Code.Settings.PlayerData;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 飞碟模式的一关
    /// </summary>
    public class SkeetWaveConfig
    {
        public int Id;
        public int EquivalentLevel;
        public int ItemCount;
        public int ItemDropBoxId;
        public int ItemIntervalMs;
        public int WaveIntervalMs;
        public int MinBurstCount;
        public int MaxBurstCount;
        /// <summary>
        /// 生成点的名字, 每个字符一个
        /// </summary>
        public string Positions = string.Empty;
        /// <summary>
        /// 过关需要击中的数量
        /// </summary>
        public int PassHitCount;
        public List<SimpleItemNum> PerfectAward;
        public List<SimpleItemNum> StageClearAward;

        public static SkeetWaveConfig ParseFromCsv(CsvReader reader)
        {
            return new SkeetWaveConfig
            {
                Id = int.Parse(reader["Id"]),
                EquivalentLevel = int.Parse(reader["EquivalentLevel"]),
                ItemCount = int.Parse(reader["ItemCount"]),
                ItemDropBoxId = int.Parse(reader["ItemDropBoxId"]),
                ItemIntervalMs = int.Parse(reader["ItemIntervalMs"]),
                WaveIntervalMs = int.Parse(reader["WaveIntervalMs"]),
                MinBurstCount = int.Parse(reader["MinBurstCount"]),
                MaxBurstCount = int.Parse(reader["MaxBurstCount"]),
                Positions = reader["Positions"],
                PassHitCount = int.Parse(reader["PassHitCount"]),
                PerfectAward = SimpleItemNum.ParseSimpleItemList(reader["PerfectAward"]),
                StageClearAward = SimpleItemNum.ParseSimpleItemList(reader["StageClearAward"]),
            };
        }
    }
}
