/*
 * Holds one ownable product row, parsed from columns of the same names: the item id and its
 * numeric item type, and an unlock rule of UnlockType with two integer values. It also holds the
 * model and icon shown while locked, and a sale discount.
 */
using System;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 可以拥有的物品(武器, 手雷, 场景)和它的解锁条件
    /// </summary>
    public class ProductTemplateData
    {
        public int ItemId;
        /// <summary>
        /// 物品类型(ItemType): 1武器, 2手雷, 5场景
        /// </summary>
        public int Type;
        public UnlockType UnlockConditionType;
        public int UnlockConditionValue;
        public int UnlockConditionValue2;
        public string LockedModel = string.Empty;
        public string LockedIcon = string.Empty;
        /// <summary>
        /// 折扣百分比, 0为不打折
        /// </summary>
        public int SaleDiscount;

        public static ProductTemplateData ParseFromCsv(CsvReader reader)
        {
            return new ProductTemplateData
            {
                ItemId = int.Parse(reader["ItemId"]),
                Type = int.Parse(reader["Type"]),
                UnlockConditionType = (UnlockType)Enum.Parse(typeof(UnlockType), reader["UnlockConditionType"]),
                UnlockConditionValue = int.Parse(reader["UnlockConditionValue"]),
                UnlockConditionValue2 = int.Parse(reader["UnlockConditionValue2"]),
                LockedModel = reader["LockedModel"],
                LockedIcon = reader["LockedIcon"],
                SaleDiscount = int.Parse(reader["SaleDiscount"]),
            };
        }
    }
}
