/*
 * Reads the login gift table into a dictionary keyed by Id and remembers the first row's id as
 * StartId. Get returns that id's row, or null when the id is absent.
 */
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData.DataManager
{
    public class LoginGiftTemplateManager : CsvTemplateReader
    {
        public Dictionary<int, LoginGiftTemplate> DataDictionary = new Dictionary<int, LoginGiftTemplate>();

        /// <summary>
        /// 第一天的礼物, 表中的第一行
        /// </summary>
        public int StartId;

        protected override void OnCsvRead(CsvReader reader)
        {
            while (reader.ReadNextRecord())
            {
                var data = LoginGiftTemplate.ParseFromCsv(reader);
                // The dictionary is empty only while the first record is being read, so only that
                // record sets StartId, even if later rows repeat its id.
                if (DataDictionary.Count == 0)
                {
                    StartId = data.Id;
                }
                DataDictionary[data.Id] = data;
            }
            Logger.LogFormat("load login gift num={0}", DataDictionary.Count);
        }

        public LoginGiftTemplate Get(int id)
        {
            LoginGiftTemplate data;
            DataDictionary.TryGetValue(id, out data);
            return data;
        }
    }
}
