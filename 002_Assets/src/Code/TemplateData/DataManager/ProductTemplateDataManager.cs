/*
 * Reads the product table into a public dictionary keyed by ItemId, where a repeated id keeps the
 * later row. GetByType filters the rows by their Type.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class ProductTemplateDataManager : CsvTemplateReader
    {
        public Dictionary<int, ProductTemplateData> IdDictionary = new Dictionary<int, ProductTemplateData>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = ProductTemplateData.ParseFromCsv(reader);
                IdDictionary[data.ItemId] = data;
            }
            Logger.LogFormat("load product num={0}", IdDictionary.Count);
        }

        /// <summary>
        /// Each call scans every row and returns a new list, so a type with no matches gives an
        /// empty list, not null.
        /// </summary>
        public List<ProductTemplateData> GetByType(int type)
        {
            var list = new List<ProductTemplateData>();
            foreach (var data in IdDictionary.Values)
            {
                if (data.Type == type)
                {
                    list.Add(data);
                }
            }
            return list;
        }
    }
}
