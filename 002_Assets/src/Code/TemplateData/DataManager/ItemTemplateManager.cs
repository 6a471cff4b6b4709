/*
 * Reads the item table into a public dictionary keyed by ItemId. Get returns that id's row, or
 * null when the id is absent or the table has not been loaded.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class ItemTemplateManager : CsvTemplateReader
    {
        public Dictionary<int, ItemInfoTemplate> ItemDictionary = new Dictionary<int, ItemInfoTemplate>();

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = ItemInfoTemplate.ParseFromCsv(reader);
                // A repeated ItemId overwrites the earlier row.
                ItemDictionary[data.ItemId] = data;
            }
            Logger.LogFormat("load item num={0}", ItemDictionary.Count);
        }

        public ItemInfoTemplate Get(int itemId)
        {
            ItemInfoTemplate data;
            ItemDictionary.TryGetValue(itemId, out data);
            return data;
        }
    }
}
