/*
 * Holds one classic mode level row: the coin count and the drop box for ordinary items. For bombs
 * and for supplies it holds a drop bag, a percent chance and a minimum and maximum count, plus a
 * percent chance for new items.
 */
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 经典模式的关卡
    /// </summary>
    public class LevelTemplateData
    {
        public int Level;
        public int CoinCount;
        /// <summary>
        /// 普通物品的掉落箱
        /// </summary>
        public int ItemDropBox;
        public int BombDropBag;
        public int BombProbPercent;
        public int MinBombNum;
        public int MaxBombNum;
        public int SupplyDrogBag;
        public int SupplyProbPercent;
        public int MinSupplyNum;
        public int MaxSupplyNum;
        public int NewItemProbPercent;

        public static LevelTemplateData ParseFromCsv(CsvReader reader)
        {
            // Every field goes through int.Parse, so each of the twelve columns must be present
            // and hold a whole number, or the row throws.
            return new LevelTemplateData
            {
                Level = int.Parse(reader["Level"]),
                CoinCount = int.Parse(reader["CoinCount"]),
                ItemDropBox = int.Parse(reader["ItemDropBox"]),
                BombDropBag = int.Parse(reader["BombDropBag"]),
                BombProbPercent = int.Parse(reader["BombProbPercent"]),
                MinBombNum = int.Parse(reader["MinBombNum"]),
                MaxBombNum = int.Parse(reader["MaxBombNum"]),
                SupplyDrogBag = int.Parse(reader["SupplyDrogBag"]),
                SupplyProbPercent = int.Parse(reader["SupplyProbPercent"]),
                MinSupplyNum = int.Parse(reader["MinSupplyNum"]),
                MaxSupplyNum = int.Parse(reader["MaxSupplyNum"]),
                NewItemProbPercent = int.Parse(reader["NewItemProbPercent"]),
            };
        }
    }
}
