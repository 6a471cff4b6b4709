/*
 * Describes one gun row, parsed from columns of the same names: its type, bullet, attribute table,
 * model, sound names, special skill and ammunition as a temporary gun. It also computes a
 * stability score from three of its attributes.
 */
using System;
using Assets.Code.Gun;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    public class GunTemplateData
    {
        public enum GunType
        {
            Normal,
            /// <summary>
            /// 狙击枪, 用瞄准镜
            /// </summary>
            Sniper,
        }

        public int ItemId;
        public GunType Type;
        public int BulletId;
        public IntAttribute<GunAttribute> Attribute;
        /// <summary>
        /// Prefabs/ItemPrefabs/下的展示模型
        /// </summary>
        public string ItemModel = string.Empty;
        public string FireSound = string.Empty;
        public string ClipInSound = string.Empty;
        public string ClipOutSound = string.Empty;
        public string DrawSound = string.Empty;
        /// <summary>
        /// 枪械特殊技能, 0为没有
        /// </summary>
        public int SpecialSkillId;
        /// <summary>
        /// 作为临时枪械时给的弹药
        /// </summary>
        public int TempAmmuniationCount;

        /// <summary>
        /// 稳定性: 静止精度, 散布和后坐力越小越稳定
        /// </summary>
        public float GetStableValue()
        {
            // Missing attributes read as 0. With SpreadStand, Spread and Recoil summing to 0 the
            // score is 10000 / 100 = 100, and a sum of 100 gives 50, so the score falls as the
            // three grow.
            return 10000f / (100 + Attribute[GunAttribute.SpreadStand] + Attribute[GunAttribute.Spread] + Attribute[GunAttribute.Recoil]);
        }

        public static GunTemplateData ParseFromCsv(CsvReader reader)
        {
            return new GunTemplateData
            {
                ItemId = int.Parse(reader["ItemId"]),
                Type = (GunType)Enum.Parse(typeof(GunType), reader["Type"]),
                BulletId = int.Parse(reader["BulletId"]),
                Attribute = IntAttribute<GunAttribute>.ParseFromCsv(reader),
                ItemModel = reader["ItemModel"],
                FireSound = reader["FireSound"],
                ClipInSound = reader["ClipInSound"],
                ClipOutSound = reader["ClipOutSound"],
                DrawSound = reader["DrawSound"],
                SpecialSkillId = int.Parse(reader["SpecialSkillId"]),
                TempAmmuniationCount = int.Parse(reader["TempAmmuniationCount"]),
            };
        }
    }
}
