/*
 * Loads every task row from a CSV into two indexes, one keyed by TaskId and one grouping tasks by
 * their Type column. OnCsvRead fills both through Add, and the lookup methods only read these
 * dictionaries, returning null for keys that were never added.
 */
using Code.TemplateData;
using System.Collections.Generic;
using LumenWorks.Framework.IO.Csv;

namespace Assets.Code.TemplateData
{
    public class TaskInfoTemplateManager : CsvTemplateReader
    {
        public Dictionary<int, TaskInfoTemplate> TemplateDictionary = new Dictionary<int, TaskInfoTemplate>();

        private Dictionary<int, List<TaskInfoTemplate>> _taskTypeListDictionary = new Dictionary<int, List<TaskInfoTemplate>>(); 

        protected override void OnCsvRead(CsvReader reader)
        {
            // Records are parsed and indexed in file order, so each per-type list keeps CSV row
            // order.
            while (reader.ReadNextRecord())
            {
                var info = TaskInfoTemplate.ParseFromCsv(reader);
                Add(info);
            }
            Logger.LogFormat("load task num={0}", TemplateDictionary.Count);
        }

        private void Add(TaskInfoTemplate info)
        {
            // The indexer overwrites, so a repeated TaskId keeps only the last row here, while the
            // type list below still appends every row.
            TemplateDictionary[info.TaskId] = info;
            List<TaskInfoTemplate> list;
            // A list is created the first time a given Type value appears.
            if (!_taskTypeListDictionary.TryGetValue(info.Type, out list))
            {
                list = new List<TaskInfoTemplate>();
                _taskTypeListDictionary.Add(info.Type, list);
            }
            list.Add(info);
        }

        public TaskInfoTemplate GetByTaskId(int id)
        {
            TaskInfoTemplate info;
            TemplateDictionary.TryGetValue(id, out info);
            return info;
        }

        /// <summary>
        /// Casts the enum to int to match the Type values read from the CSV, e.g.
        /// TaskType.AchievementTask looks up 3. Returns null rather than an empty list when no task
        /// has that type, and hands back the stored list itself, so changes to it affect later
        /// calls.
        /// </summary>
        public List<TaskInfoTemplate> GetByTaskType(TaskType type)
        {
            List<TaskInfoTemplate> list;
            _taskTypeListDictionary.TryGetValue((int)type, out list);
            return list;
        }
    }

    public enum TaskType
    {
        DailyTask = 1,
        FreeTask = 2,
        AchievementTask = 3,
    }

    public enum TaskConditionType
    {
        FreeGiftTask = 10,
        SpacialTask = 100,
        DestroyCountTask = 101,
        BulletUseCountTask = 102,
        NewItemCountTask = 103,
        AttrUpCountTask = 104,
        WeaponCountTask = 105,
        DropGroundCountTask = 106,
        DailyDestroyItemCountTask = 201,
        DailyModeDestroyCountTask = 202,
        DailyClassicRanpageCountTask = 203,
        DailyArcadeFeverCountTask = 204,
        DailyComboCountTask = 205,
        DailyClassicNoMissTask = 206,
        DailySkeetPerfectTask = 207,
        DailyArcadeCombo5CountTask = 208,
        DailySkeetFarCountTask = 209,
        DailyClassicOneBloodTimeTask = 210,
        DailyScoreCountTask = 211,
        DailyScoreAboveTask = 212,
        DailyWatchAdsTask = 213,
    }


    public enum TaskTimeType
    {
        ThisDay = 1,
        ThisGame = 2,
        OnlyOnce = 3,
        ConsecutiveTask = 4,
    }
}
