/*
 * Builds one task definition from the current row of a CSV reader, turning numeric columns into
 * ints and the Prize column into an item list. Every int column except NextTaskId must hold a
 * valid integer, or int.Parse throws.
 */
using System.Collections.Generic;
using Code.Settings.PlayerData;
using LumenWorks.Framework.IO.Csv;

namespace Assets.Code.TemplateData
{
    public class TaskInfoTemplate
    {
        public int TaskId;
        public int Type;
        public string Title = string.Empty;
        public string Description = string.Empty;
        public int ConditionType;
        public string ConditionValue;
        public List<SimpleItemNum> Prize;
        public int TimeType;
        public int NextTaskId;
        public string Icon = string.Empty;

        public static TaskInfoTemplate ParseFromCsv(CsvReader reader)
        {
            var info = new TaskInfoTemplate
            {
                TaskId = int.Parse(reader["TaskId"]),
                Type = int.Parse(reader["Type"]),
                ConditionType = int.Parse(reader["ConditionType"]),
                ConditionValue = reader["ConditionValue"],
                Prize = SimpleItemNum.ParseSimpleItemList(reader["Prize"]),
                TimeType = int.Parse(reader["TimeType"]),
                Title = reader["Title"],
                Description = reader["Description"],
                Icon = reader["Icon"]
            };

            // NextTaskId is optional: a blank cell leaves it at 0 instead of throwing, as
            // int.Parse would on an empty string.
            if (!string.IsNullOrEmpty(reader["NextTaskId"]))
            {
                info.NextTaskId = int.Parse(reader["NextTaskId"]);
            }

            return info;
        }
    }
}
