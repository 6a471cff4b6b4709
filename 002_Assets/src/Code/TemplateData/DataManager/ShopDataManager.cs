/*
 * Loads the shop table into a dictionary keyed by the string ProductId. OnCsvRead fills the
 * dictionary from the rows, and Get only reads from it, returning null for an id that is not
 * present.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class ShopDataManager : CsvTemplateReader
    {
        /// <summary>
        /// 商品id -> 商品
        /// </summary>
        public Dictionary<string, ShopTemplateData> DataDict = new Dictionary<string, ShopTemplateData>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = ShopTemplateData.ParseFromCsv(reader);
                // A later row with the same ProductId replaces the earlier one, so the logged
                // count is the number of distinct ids.
                DataDict[data.ProductId] = data;
            }
            Logger.LogFormat("load shop product num={0}", DataDict.Count);
        }

        public ShopTemplateData Get(string productId)
        {
            ShopTemplateData data;
            DataDict.TryGetValue(productId, out data);
            return data;
        }
    }
}
