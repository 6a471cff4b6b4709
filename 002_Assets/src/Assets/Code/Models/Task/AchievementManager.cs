/*
 * Keeps achievement-type tasks in step with player records and the CloudOnce achievement list.
 * CheckRefresh subscribes to global events, adds every achievement task from the templates, and
 * seeds the weapon-count tasks from saved product data. Events with ids from 100 to 199 go to
 * OnEventHappen. Counter changes are mirrored to Achievements.All through a fixed offset of 1000
 * between task and achievement ids. Reaching the prize state records the achievement in the
 * player's records. CheckAfterLoad replays state handling for tasks loaded as finished, and
 * UploadAchievements pushes every finished task at its maximum value.
 */
using Assets.Code.Core;
using Assets.Code.Models.Task;
using Assets.Code.TemplateData;
using CloudOnce;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Code.Models.Task
{
    public class AchievementManager : TaskManager
    {
        [JsonProperty] public bool IsFirstLoad = true;
        
        
        //------------------------- Public Functions ------------------------$
        #region Public
		
        public static int TaskId2AchieveId(int taskId)
        {
            // Achievement task ids sit 1000 above achievement ids, so task 1005 maps to
            // achievement 5; AchieveId2TaskId is the exact inverse.
            return taskId - 1000;
        }

        public static int AchieveId2TaskId(int achieveId)
        {
            return achieveId + 1000;
        }

        public override void CheckRefresh()
        {
            Logger.LogFormat("Achievement refresh");
            
            // Removing before adding keeps a single subscription when CheckRefresh runs more than
            // once; otherwise each refresh would add another handler and every event would be
            // handled repeatedly.
            GlobalNofitier.Instance.OnEvent -= HandleEvent;
            GlobalNofitier.Instance.OnEvent += HandleEvent;
            
            var tasks = TemplateDataManager.TaskInfoTemplateManager.GetByTaskType(TaskType.AchievementTask);
            
            if(tasks != null)
            {
                foreach (var templateItem in tasks)
                {
                    AddTask(templateItem, true);
                }
            }
            
            // initial for product
            var productData = GameSettings.Instance.PlayerSaveData.ProductData;
            // Sub id 0 tracks all owned weapons and sub id 1 golden ones; UpdateTask matches it
            // against the first item id in each task's condition value.
            UpdateTask(GlobalEvent.WeaponCountEvent, 0, productData.OwnedCount, productData.TotalCount);
            UpdateTask(GlobalEvent.WeaponCountEvent, 1, productData.GoldenOwnedCount, productData.GoldenTotalCount);
        }

        public Task GetTaskByAchieveId(int achieveId)
        {
            var taskId = AchieveId2TaskId(achieveId);
            Task taskInfo = null;
            // Returns null when no task is registered under the mapped id.
            TaskDictionary.TryGetValue(taskId, out taskInfo);
            return taskInfo;
        }

        #endregion

        //------------------------- Protected Functions ------------------------$
        #region Protected

        protected override void OnTaskStateChange(Task task)
        {
            base.OnTaskStateChange(task);

            if (task.State == TaskState.TaskGetPrize)
            {
                // Achievement id is derived back from the task id with the same 1000 offset.
                GameSettings.Instance.PlayerSaveData.MyRecordData.AddAchievement(TaskId2AchieveId(task.TemplateData.TaskId));
            }
        }

        protected override void OnTaskCounterChange(Task task)
        {
            base.OnTaskCounterChange(task);

            var achieveId = TaskId2AchieveId(task.TemplateData.TaskId);
            
            var achieveTemplate = TemplateDataManager.MyAchievementTemplateManager.Get(achieveId);

            if (achieveTemplate != null)
            {
                // Ids at or past the array length are logged instead of indexed, which would
                // throw.
                if (achieveTemplate.AchieveId < Achievements.All.Length)
                {
                    Achievements.All[achieveTemplate.AchieveId].Increment(task.Condition.Counter, task.Condition.MaxValue);
                }
                else
                {
                    Logger.LogErrorFormat("achieve id exceed range, id={0}, array length={1}", achieveTemplate.AchieveId, Achievements.All.Length);
                }
            }
        }

        protected override void CheckAfterLoad()
        {
            foreach (var keyValuePair in _taskDictionary)
            {
                Logger.LogFormat("check if task finish, id={0}", keyValuePair.Key);
                var task = keyValuePair.Value;
                // Only tasks already in TaskFinish are replayed through OnTaskStateChange, so
                // finished state loaded from a save still gets its handling.
                if (task.State == TaskState.TaskFinish)
                {
                    OnTaskStateChange(task);
                }
            }
        }

        #endregion

        //------------------------- Private Functions ------------------------$
        #region Private

        public void UploadAchievements()
        {
            foreach (var keyValuePair in _taskDictionary)
            {
                var task = keyValuePair.Value;
                if (task.State == TaskState.TaskFinish)
                {
                    var achieveId = TaskId2AchieveId(task.TemplateData.TaskId);
                    var achieveTemplate = TemplateDataManager.MyAchievementTemplateManager.Get(achieveId);
                    if (achieveTemplate != null)
                    {
                        if (achieveTemplate.AchieveId < Achievements.All.Length)
                        {
                            Logger.LogFormat("Achievement {0} finish", achieveTemplate.AchieveId);
                            // Passing MaxValue as the counter reports the achievement as fully
                            // complete, whatever the stored counter holds.
                            Achievements.All[achieveTemplate.AchieveId].Increment(task.Condition.MaxValue, task.Condition.MaxValue);
                        }
                        else
                        {
                            Logger.LogErrorFormat("achieve id exceed range, id={0}, array length={1}", achieveTemplate.AchieveId, Achievements.All.Length);
                        }
                    }
                }
            }
        }
        #endregion

        //------------------------- Unity Functions ------------------------$
        #region Unity

        private void HandleEvent(GlobalEvent eventId, GlobalEventArgs args)
        {
            // Only event ids 100 through 199 are achievement events; all others are ignored.
            if ((int) eventId >= 100 && (int)eventId < 200)
            {
                OnEventHappen(eventId, args);
            }
        }

        /// <summary>
        /// Updates at most one task: the first whose condition type equals the event id and whose
        /// first condition item id equals subId, then the loop stops.
        /// </summary>
        public void UpdateTask(GlobalEvent eventId, int subId, int currentCount, int MaxCount)
        {
            foreach (var task in _taskDictionary.Values)
            {
                if (task.TemplateData.ConditionType == (int)eventId)
                {
                    var infoItemArray = SimpleItemNum.ParseSimpleItemList(task.TemplateData.ConditionValue);
                    if (infoItemArray[0].ItemId == subId)
                    {
                        // MaxValue can only shrink here: a template maximum of 50 with 30 weapons
                        // in total gives 30, so owning all 30 can finish the task.
                        task.Condition.MaxValue = Mathf.Min(MaxCount, task.Condition.MaxValue);
                        // The counter is overwritten with the current count rather than added to,
                        // so calling this again does not double-count.
                        task.Condition.Counter = currentCount; 
                        task.Condition.CheckIsFinish();
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
