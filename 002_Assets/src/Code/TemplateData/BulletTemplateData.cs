using System;
using Code.Gun.Bullet;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    public class BulletTemplateData
    {
        public int BulletId;
        public BulletType Type;
        /// <summary>
        /// Prefabs/EffectPrefabs/下的拖尾, 空为默认拖尾
        /// </summary>
        public string BulletTrailName = string.Empty;
        public IntAttribute<BulletAttribute> Attribute;

        /// <summary>
        /// Reads the reader's current row. int.Parse and Enum.Parse throw on an empty or unknown
        /// value, and Enum.Parse matches the name's case, so every row needs BulletId and Type.
        /// </summary>
        public static BulletTemplateData ParseFromCsv(CsvReader reader)
        {
            return new BulletTemplateData
            {
                BulletId = int.Parse(reader["BulletId"]),
                Type = (BulletType)Enum.Parse(typeof(BulletType), reader["Type"]),
                BulletTrailName = reader["BulletTrailName"],
                Attribute = IntAttribute<BulletAttribute>.ParseFromCsv(reader),
            };
        }
    }
}
