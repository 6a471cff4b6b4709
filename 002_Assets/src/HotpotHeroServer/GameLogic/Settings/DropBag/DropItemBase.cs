/*
 * One entry of a drop box, parsed from the CSV record by column header. Weight has a private
 * setter, so only ParseFromCsv sets it. GetDropItemId hands back ItemId.
 */
using System;
using Assets.Code.Utils;
using LumenWorks.Framework.IO.Csv;

namespace HotpotHeroServer.GameLogic.Settings.DropBag
{
    /// <summary>
    /// 掉落箱里的一项
    /// </summary>
    public class DropItemBase : IWeightItem
    {
        public enum DropType
        {
            /// <summary>
            /// 按权重随机
            /// </summary>
            Weight,
        }

        public int BoxId;
        public int ItemId;
        public DropType Type;
        public int Weight { get; private set; }

        public int GetDropItemId()
        {
            return ItemId;
        }

        /// <summary>
        /// The DropType cell is matched by Enum.Parse, so both "Weight" and "0" give
        /// DropType.Weight. Any other name throws.
        /// </summary>
        public static DropItemBase ParseFromCsv(CsvReader reader)
        {
            return new DropItemBase
            {
                BoxId = int.Parse(reader["BoxId"]),
                ItemId = int.Parse(reader["ItemId"]),
                Type = (DropType)Enum.Parse(typeof(DropType), reader["DropType"]),
                Weight = int.Parse(reader["Weight"]),
            };
        }
    }
}
