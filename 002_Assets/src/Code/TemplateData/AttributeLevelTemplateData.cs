/*
 * One row of the attribute level table, built from a single CSV record by reading named columns.
 */
using System;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 玩家属性的一个等级
    /// </summary>
    public class AttributeLevelTemplateData
    {
        public PlayerAttribute Attr;
        public int Level;
        /// <summary>
        /// 从这一级升到下一级的金币
        /// </summary>
        public int Cost;
        /// <summary>
        /// 这一级的属性加成
        /// </summary>
        public int TotalValue;

        /// <summary>
        /// Enum.Parse and int.Parse throw on an unknown attribute name or a non-numeric cell, so
        /// one bad row stops the whole table load.
        /// </summary>
        public static AttributeLevelTemplateData ParseFromCsv(CsvReader reader)
        {
            return new AttributeLevelTemplateData
            {
                Attr = (PlayerAttribute)Enum.Parse(typeof(PlayerAttribute), reader["Attr"]),
                Level = int.Parse(reader["Level"]),
                Cost = int.Parse(reader["Cost"]),
                TotalValue = int.Parse(reader["TotalValue"]),
            };
        }
    }
}
