/*
 * Describes one in-app purchase row and whether it is consumable or non-consumable;
 * ShopDataManager keys these rows by ProductId. Each field comes from the column of the same name,
 * and SuitSet is parsed from its cell as a list of item numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Code.Settings.PlayerData;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    public enum ShopDataType
    {
        Consumable,
        Nonconsumable,
    }

    /// <summary>
    /// 商店里的内购商品
    /// </summary>
    public class ShopTemplateData
    {
        /// <summary>
        /// This is the only string key among these tables; ShopDataManager.Get looks rows up by it.
        /// </summary>
        public string ProductId = string.Empty;
        public ShopDataType Type;
        /// <summary>
        /// 给的金币
        /// </summary>
        public int Value;
        public float TaptapPrice;
        /// <summary>
        /// 显示的价格
        /// </summary>
        public string LocalPrice = string.Empty;
        public string Description = string.Empty;
        public string Icon = string.Empty;
        /// <summary>
        /// Prefabs/UIPrefabs/Shop/下的商品界面
        /// </summary>
        public string Prefab = string.Empty;
        public int SaleDiscount;
        /// <summary>
        /// 枪械套装包含的物品
        /// </summary>
        public List<SimpleItemNum> SuitSet;

        public static ShopTemplateData ParseFromCsv(CsvReader reader)
        {
            return new ShopTemplateData
            {
                ProductId = reader["ProductId"],
                Type = (ShopDataType)Enum.Parse(typeof(ShopDataType), reader["Type"]),
                Value = int.Parse(reader["Value"]),
                TaptapPrice = float.Parse(reader["TaptapPrice"], CultureInfo.InvariantCulture),
                LocalPrice = reader["LocalPrice"],
                Description = reader["Description"],
                Icon = reader["Icon"],
                Prefab = reader["Prefab"],
                SaleDiscount = int.Parse(reader["SaleDiscount"]),
                SuitSet = SimpleItemNum.ParseSimpleItemList(reader["SuitSet"]),
            };
        }
    }
}
