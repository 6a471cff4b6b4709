/*
 * Holds one wave of a classic-mode level, built from the CSV record the reader is on by column
 * header. Numeric cells go through int.Parse, so a blank or non-numeric cell throws. Position
 * keeps the raw cell text without any check, and StartTiming is matched against the Timing names.
 */
using System;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 经典模式关卡中的一波物品
    /// </summary>
    public class WaveTemplateData
    {
        public enum Timing
        {
            /// <summary>
            /// 上一波生成完就开始
            /// </summary>
            Directly,
            /// <summary>
            /// 上一波的物品都打完才开始
            /// </summary>
            KillFinish,
        }

        public int LevelId;
        public int WaveId;
        public int ItemCount;
        public int ItemRandomCount;
        public int GenerateIntervalMs;
        public int WaitTimeMs;
        public int MinBurst;
        public int MaxBurst;
        /// <summary>
        /// 生成点的名字, 每个字符一个
        /// </summary>
        public string Position = string.Empty;
        /// <summary>
        /// Enum.Parse is case-sensitive here, so the cell must read exactly "Directly" or
        /// "KillFinish". A numeric text also parses: "1" gives KillFinish, and an undefined number
        /// such as "5" is accepted as a value outside the enum.
        /// </summary>
        public Timing StartTiming;

        public static WaveTemplateData ParseFromCsv(CsvReader reader)
        {
            return new WaveTemplateData
            {
                LevelId = int.Parse(reader["LevelId"]),
                WaveId = int.Parse(reader["WaveId"]),
                ItemCount = int.Parse(reader["ItemCount"]),
                ItemRandomCount = int.Parse(reader["ItemRandomCount"]),
                GenerateIntervalMs = int.Parse(reader["GenerateIntervalMs"]),
                WaitTimeMs = int.Parse(reader["WaitTimeMs"]),
                MinBurst = int.Parse(reader["MinBurst"]),
                MaxBurst = int.Parse(reader["MaxBurst"]),
                Position = reader["Position"],
                StartTiming = (Timing)Enum.Parse(typeof(Timing), reader["StartTiming"]),
            };
        }
    }
}
