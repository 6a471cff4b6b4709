/*
 * Holds one row of the timed mode's random-wave table and builds it from the CSV record the reader
 * is on. ParseFromCsv looks up every field by its column header, so the caller must first move the
 * reader onto a record, and the table must have each named column. A missing number or a text that
 * is not a number makes ParseFromCsv throw.
 */
using System.Globalization;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 街机(限时)模式的随机波次, 1..n按连击分数档, 100为暴走
    /// </summary>
    public class WaveRandomConfig
    {
        public int Id;
        public int EquivalentLevel;
        /// <summary>
        /// 波次间隔, 秒
        /// </summary>
        public float WaveInterval;
        public int ItemIntervalMs;
        public int MinNum;
        public int MaxNum;
        public int BombPercent;
        public int BombDropBagId;
        public int MinBombNum;
        public int MaxBombNum;
        public int PackageDropBagId;
        public int MaxPackageProbabilityPercent;
        public int NewItemPercent;

        /// <summary>
        /// int.Parse uses the current culture, but WaveInterval uses the invariant culture, so a
        /// cell "1.5" reads as 1.5 seconds even on a machine whose decimal separator is a comma.
        /// </summary>
        public static WaveRandomConfig ParseFromCsv(CsvReader reader)
        {
            return new WaveRandomConfig
            {
                Id = int.Parse(reader["Id"]),
                EquivalentLevel = int.Parse(reader["EquivalentLevel"]),
                WaveInterval = float.Parse(reader["WaveInterval"], CultureInfo.InvariantCulture),
                ItemIntervalMs = int.Parse(reader["ItemIntervalMs"]),
                MinNum = int.Parse(reader["MinNum"]),
                MaxNum = int.Parse(reader["MaxNum"]),
                BombPercent = int.Parse(reader["BombPercent"]),
                BombDropBagId = int.Parse(reader["BombDropBagId"]),
                MinBombNum = int.Parse(reader["MinBombNum"]),
                MaxBombNum = int.Parse(reader["MaxBombNum"]),
                PackageDropBagId = int.Parse(reader["PackageDropBagId"]),
                MaxPackageProbabilityPercent = int.Parse(reader["MaxPackageProbabilityPercent"]),
                NewItemPercent = int.Parse(reader["NewItemPercent"]),
            };
        }
    }
}
