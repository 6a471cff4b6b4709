/*
 * Builds one achievement template from the current row of a CSV reader, reading the AchieveId,
 * Icon and Prize columns by name.
 */
using System.Collections.Generic;
using Code.Settings.PlayerData;
using LumenWorks.Framework.IO.Csv;

namespace Assets.Code.TemplateData
{
    /// <summary>
    /// 成就, 对应任务id为1000+AchieveId; 名字和内容的文本键为AchieveName{id}, AchieveContent{id}
    /// </summary>
    public class AchievementTemplate
    {
        public int AchieveId;
        public string Icon = string.Empty;
        public List<SimpleItemNum> Prize;

        public static AchievementTemplate ParseFromCsv(CsvReader reader)
        {
            // int.Parse throws on an empty or non-numeric AchieveId cell, and Prize is parsed from
            // one cell by SimpleItemNum.
            return new AchievementTemplate
            {
                AchieveId = int.Parse(reader["AchieveId"]),
                Icon = reader["Icon"],
                Prize = SimpleItemNum.ParseSimpleItemList(reader["Prize"]),
            };
        }
    }
}
