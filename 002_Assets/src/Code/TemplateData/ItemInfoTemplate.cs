/*
 * Defines the item categories and the display row for each item: name, description, model path,
 * icon, coin price and list position, each parsed from the column of the same name.
 */
using System;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// The numbers are explicit because ProductTemplateData stores the type as a plain int, and
    /// Enum.Parse also accepts a numeric cell.
    /// </summary>
    public enum ItemType
    {
        Money = 0,
        Weapon = 1,
        Grenade = 2,
        HittedItem = 3,
        SceneMap = 5,
    }

    public class ItemInfoTemplate
    {
        public int ItemId;
        public ItemType Type;
        public string Name = string.Empty;
        public string Description = string.Empty;
        /// <summary>
        /// 武器和手雷: Prefabs/GunPrefabs/下的预制体; 物品: Prefabs/ItemPrefabs/ItemModels/下的模型; 场景: 场景名
        /// </summary>
        public string Model = string.Empty;
        public string Icon = string.Empty;
        /// <summary>
        /// 金币价值
        /// </summary>
        public int Price;
        /// <summary>
        /// 列表中的排序
        /// </summary>
        public int Position;

        public static ItemInfoTemplate ParseFromCsv(CsvReader reader)
        {
            return new ItemInfoTemplate
            {
                ItemId = int.Parse(reader["ItemId"]),
                Type = (ItemType)Enum.Parse(typeof(ItemType), reader["Type"]),
                Name = reader["Name"],
                Description = reader["Description"],
                Model = reader["Model"],
                Icon = reader["Icon"],
                Price = int.Parse(reader["Price"]),
                Position = int.Parse(reader["Position"]),
            };
        }
    }
}
