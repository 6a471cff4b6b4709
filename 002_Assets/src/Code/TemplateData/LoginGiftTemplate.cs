/*
 * Holds one day of the login gift chain: its id, the id of the next day's gift, a title, and the
 * prize list that SimpleItemNum.ParseSimpleItemList parses from the Prize cell.
 */
using System.Collections.Generic;
using Code.Settings.PlayerData;
using LumenWorks.Framework.IO.Csv;

namespace Code.TemplateData
{
    /// <summary>
    /// 七日登录礼物
    /// </summary>
    public class LoginGiftTemplate
    {
        public int Id;
        /// <summary>
        /// 下一天的礼物, -1为结束
        /// </summary>
        public int NextId;
        public string Title = string.Empty;
        public List<SimpleItemNum> Prize;

        public static LoginGiftTemplate ParseFromCsv(CsvReader reader)
        {
            return new LoginGiftTemplate
            {
                Id = int.Parse(reader["Id"]),
                NextId = int.Parse(reader["NextId"]),
                Title = reader["Title"],
                Prize = SimpleItemNum.ParseSimpleItemList(reader["Prize"]),
            };
        }
    }
}
