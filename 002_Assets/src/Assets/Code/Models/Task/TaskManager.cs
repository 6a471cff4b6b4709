using System;
using System.Collections.Generic;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using HotpotHeroServer.GameLogic.Settings.DropBag;
using Assets.Code.Utils;
using Assets.Code.Core;
using Assets.Code.TemplateData;
using Newtonsoft.Json;

namespace Assets.Code.Models.Task
{
    /// <summary>
    /// Opt-in serialization stores only members marked [JsonProperty], so only the task dictionary
    /// is saved. Pending add and remove queues and the update timer start empty after a load.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class TaskManager : BaseDataSave
    {
        #region property

        [JsonProperty]
        protected Dictionary<int, Task> _taskDictionary;

        public Dictionary<int, Task> TaskDictionary
        {
            get { return _taskDictionary; }
        }

        private bool _isLoaded;

        private List<Task> _addList = new List<Task>();

        private List<int> _removeList = new List<int>();

        private const float _updateInterval = 0.5f;

        #endregion

        #region event

        #region event define

        public event Action<Task> OnTaskCounterChangedEvent;

        public event Action<Task> OnTaskStateChangeEvent;

        #endregion

        #endregion


        public virtual void CheckRefresh()
        {
            // Assigning the action replaces any earlier one, so repeated calls leave exactly one
            // refresh handler.
            GameSettings.Instance.PlayerSaveData.MyRefreshDateData.AccessDateDict[RefreshDateType.DailyTaskDateType].RefreshAction =
                () =>
                {
                    ForceRefresh();
				};
            // Unsubscribing before subscribing keeps a single subscription when CheckRefresh runs
            // more than once, for example after every load.
            GlobalNofitier.Instance.OnEvent -= HandleEvent;
            GlobalNofitier.Instance.OnEvent += HandleEvent;

            // A short list is rebuilt from scratch, because ForceRefresh clears the tasks that are
            // already there.
            if (TaskDictionary.Count < DailyTaskNum)
            {
                ForceRefresh();
            }

            GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CheckRefreshDate(RefreshDateType.DailyTaskDateType);
        }

        public int DailyTaskNum = 4;

        private void HandleEvent(GlobalEvent eventId, GlobalEventArgs args)
        {
            // && binds tighter than ||, so this means the enum range or one of the two game-end
            // events. The range depends on the enum order between CoinChange and CompleteClassic,
            // and reordering that enum changes which events reach tasks.
            if (eventId >= GlobalEvent.CoinChange && eventId <= GlobalEvent.CompleteClassic
                || eventId == GlobalEvent.GameFinishEvent || eventId == GlobalEvent.InterruptGameEvent)
            {
                this.OnEventHappen(eventId, args);
            }
        }

        public void ForceRefresh()
        {
            // clear data
            _taskDictionary.Clear();

            Logger.LogFormat("refresh daily task now");

            var validList = TemplateDataManager.TaskInfoTemplateManager.GetByTaskType(TaskType.DailyTask);

            if (validList.Count > 0)
            {
                // Shuffling and then taking the first entries that pass CheckCondition picks up to
                // DailyTaskNum random tasks. If fewer pass, fewer are added.
                MyUtils.Shuffle(validList);
                int count = 0;
                var allCount = validList.Count;
                for (int i = 0; count < DailyTaskNum && i < allCount; i++)
                {
                    if (this.CheckCondition(validList[i]))
                    {
                        // immediate puts the task into the dictionary now, so the count is right
                        // without waiting for Update.
                        this.AddTask(validList[i], immediate: true);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// Destroy-item tasks pass if any listed item is already in the collection. Other tasks
        /// read the level type from the first condition entry, so an empty ConditionValue throws
        /// here. Time and skeet levels both compare against the classic accumulated score, and any
        /// other level type always passes.
        /// </summary>
        private bool CheckCondition(TaskInfoTemplate taskInfo)
        {
            bool result = false;

            // take drop item
            if (taskInfo.ConditionType == (int)TaskConditionType.DailyDestroyItemCountTask)
            {
                // take drop item
                var collectItems = GameSettings.Instance.PlayerSaveData.ItemCollectionData.CollectionDatas;
                var items = SimpleItemNum.ParseSimpleItemList(taskInfo.ConditionValue);

                foreach (var simpleItem in items)
                {
                    if (collectItems.ContainsKey(simpleItem.ItemId))
                    {
                        result = true;
                        break;
                    }
                }
            }
            else
            {
                // special level score
                var items = SimpleItemNum.ParseSimpleItemList(taskInfo.ConditionValue);
                // Template level ids are one-based, so ItemId 1 gives enum value 0.
                PlayLevelType playLevelType = (PlayLevelType) (items[0].ItemId - 1);
                if (playLevelType == PlayLevelType.TimeLevel)
                {
                    ObscuredInt unlockScore = GameSettings.Instance.MaxArcadeUnlockScore;
                    int accumulateScore = GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore;

                    if (unlockScore <= accumulateScore)
                    {
                        result = true;
                    }
                }
                else if (playLevelType == PlayLevelType.SkeetLevel)
                {
                    ObscuredInt unlockScore = GameSettings.Instance.MaxSkeetUnlockScore;
                    int accumulateScore = GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore;

                    if (unlockScore <= accumulateScore)
                    {
                        result = true;
                    }
                }
                else
                {
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// The task is only queued unless immediate is set. If its TaskId is already present,
        /// HandleAddTask skips it, and the returned task is never stored or subscribed.
        /// </summary>
        public Task AddTask(TaskInfoTemplate info, bool immediate = false)
        {
            var task = new Task(info);

            Logger.LogFormat("Add task, id={0}", info.TaskId);
            _addList.Add(task);
            if (immediate)
            {
                HandleAddTask();
            }
            return task;
        }

        /// <summary>
        /// Removal is deferred to the next Update, where removes run before adds.
        /// </summary>
        public void RemoveTask(int taskId)
        {
            Logger.LogFormat("remove task, id={0}", taskId);
            _removeList.Add(taskId);
        }

        private void HandleAddTask()
        {
            if (_addList.Count == 0)
            {
                return;
            }

            foreach (var task in _addList)
            {
                if (_taskDictionary.ContainsKey(task.TemplateData.TaskId))
                {
                    continue;
                }
                Logger.LogFormat("real add task, id={0}", task.TemplateData.TaskId);
                _taskDictionary.Add(task.TemplateData.TaskId, task);
                task.OnTaskCounterChangedEvent += OnTaskCounterChange;
                task.OnTaskStateChangeEvent += OnTaskStateChange;

                task.OnAddTask();
            }
            _addList.Clear();
        }

        private void HandleRemoveTask()
        {
            if (_removeList.Count == 0)
            {
                return;
            }

            foreach (var taskId in _removeList)
            {
                _taskDictionary.Remove(taskId);
            }
            _removeList.Clear();
        }

        public void OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            // Tasks reacting here must not change the dictionary directly, for example through
            // AddTask with immediate set, because modifying a Dictionary during enumeration
            // throws.
            foreach (var kv in _taskDictionary)
            {
                var task = kv.Value;
                task.OnEventHappen(eventId, args);
            }
        }

        private float _accumulateTime;

        public virtual void Update(float time)
        {

            // Removes go first, so removing and re-adding the same id before one Update ends with
            // the new task present.
            HandleRemoveTask();
            HandleAddTask();

            _accumulateTime += time;
            // Tasks receive the whole accumulated time. With 0.2 s frames they tick at 0.6 s with
            // 0.6 passed, and any excess over the interval is dropped at the reset.
            if (_accumulateTime >= _updateInterval)
            {
                foreach (var kv in _taskDictionary)
                {
                    var task = kv.Value;
                    task.Update(_accumulateTime);
                }
                _accumulateTime = 0;
            }
        }

        protected virtual void CheckAfterLoad()
        {
            GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CheckRefreshDate(RefreshDateType.DailyTaskDateType);
        }

        protected virtual void OnTaskCounterChange(Task task)
        {
            OnTaskCounterChangedEvent?.Invoke(task);
        }

        protected virtual void OnTaskStateChange(Task task)
        {
            Logger.LogFormat("task state change, id={0}, state={1}", task.TemplateData.TaskId, task.State);
            OnTaskStateChangeEvent?.Invoke(task);
        }

        /// <summary>
        /// Saved tasks are rebuilt from the current templates. Ids with no template are dropped,
        /// and each new Task copies state from the saved one so that event subscriptions sit on the
        /// live instance.
        /// </summary>
        public override void AfterLoaded()
        {
            // Null when there was no saved data.
            if (_taskDictionary == null)
            {
                _taskDictionary = new Dictionary<int, Task>();
            }
            else
            {
                var taskDict = _taskDictionary;
                _taskDictionary = new Dictionary<int, Task>();
                foreach (var kv in taskDict)
                {
                    Logger.LogFormat("read task from data, id={0}", kv.Key);
                    var taskInfo = TemplateDataManager.TaskInfoTemplateManager.GetByTaskId(kv.Key);
                    if (taskInfo == null)
                    {
                        continue;
                    }
                    var task = AddTask(taskInfo, true);
                    task.Copy(kv.Value);
                }
            }

            CheckRefresh();
            CheckAfterLoad();
        }
    }

    /// <summary>
    /// Its field name matches the serialized member of TaskManager, so both produce JSON with the
    /// same key.
    /// </summary>
    public class TaskManagerDataStructure
    {
        public Dictionary<int, Task> _taskDictionary;
    }
}
