using System;
using System.Collections.Generic;
using Code.Settings;
using Assets.Code.Core;
using Assets.Code.Models.Task;
using Assets.Code.TemplateData;
using Assets.Code.Utils.Statistics;
using Code.Settings.PlayerData;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;

namespace Assets.Code.Models.Task
{
    //-------------------------------- Public -------------------------------------$
    #region Public

    [JsonObject(MemberSerialization.OptIn)]
    public class Task
    {
        [JsonProperty]
        public TaskState State { get; private set; }
        public TaskInfoTemplate TemplateData;
        public event Action<Task> OnTaskCounterChangedEvent;
        public event Action<Task> OnTaskStateChangeEvent;
        [JsonProperty] private TaskCondition _condition;
        
        public TaskCondition Condition
        {
            get { return _condition; }
        }

        /// <summary>
        /// Used for deserialization. TemplateData is not serialized, so it has to be assigned
        /// before events or updates arrive.
        /// </summary>
        [JsonConstructor]
        public Task()
        {
        }

        public Task(TaskInfoTemplate templateData)
        {
            State = TaskState.TaskRunning;
            this.TemplateData = templateData;
            
            _condition = TaskCondition.CreateTaskCondition(this.TemplateData);

            if (_condition == null)
            {
                Logger.LogErrorFormat("task condition create fail, condition type={0}",templateData.ConditionType);
            }
        }

        /// <summary>
        /// This forces TaskRunning whatever the previous state was, and notifies listeners.
        /// </summary>
        public void OnAddTask()
        {
            State = TaskState.TaskRunning;
            if (OnTaskStateChangeEvent != null)
            {
                OnTaskStateChangeEvent(this);
            }
        }

        public void OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            if (State != TaskState.TaskRunning)
            {
                return;
            }
            int counterBefore = _condition.Counter;
            if (_condition.OnEventHappen(eventId, args) == ConditionResult.ConditionChanged)
            {
                // The counter event fires only on a real change. For example, a score condition
                // fed Arg1 = 0 reports ConditionChanged but leaves Counter equal.
                if (OnTaskCounterChangedEvent != null && counterBefore != _condition.Counter)
                {
                    OnTaskCounterChangedEvent(this);
                }
                if (_condition.IsFinish)
                {
                    State = TaskState.TaskGetPrize;
                    if (OnTaskStateChangeEvent != null)
                    {
                        OnTaskStateChangeEvent(this);
                    }
                }
            }

            // This runs after the condition has handled the same event. A GameFinishEvent that
            // completes a consecutive task therefore keeps its counter.
            if (eventId == GlobalEvent.InterruptGameEvent || eventId == GlobalEvent.GameFinishEvent)
            {
                if( TemplateData.TimeType == (int)TaskTimeType.ConsecutiveTask && !_condition.IsFinish )
                {
                    // 中断 或者 完成 并且没有完成任务 就清空计数器
                    _condition.ClearCounter();
                }
            }
        }

        public void Update(float time)
        {
            if (State != TaskState.TaskRunning)
            {
                return;
            }
            
            if (_condition != null)
            {
                int counterBefore = _condition.Counter;
                var res = _condition.Update(time);
                if (res == ConditionResult.ConditionChanged)
                {
                    if (OnTaskCounterChangedEvent != null && counterBefore != _condition.Counter)
                    {
                        OnTaskCounterChangedEvent(this);
                    }
                    if (_condition.IsFinish)
                    {
                        State = TaskState.TaskGetPrize;
                    }
                    // This fires on every ConditionChanged, including the timed condition's
                    // 60-second notice, even when State stays TaskRunning. OnEventHappen, by
                    // contrast, raises it only on finish.
                    if (OnTaskStateChangeEvent != null)
                    {
                        OnTaskStateChangeEvent(this);
                    }
                }
            }
        }

        public void SendPrize(GameObject sourceObject)
        {
            if (State != TaskState.TaskGetPrize)
            {
                return;
            }

            // Gold flies from the source object's screen position, which needs Camera.main. Every
            // other item goes straight to the inventory.
            foreach (var itemNum in TemplateData.Prize)
            {
                if (itemNum.ItemId == (int)ItemId.Gold)
                {
                    var pos = Camera.main.WorldToScreenPoint(sourceObject.transform.position);
                    CoinController.AddObject(pos, CoinController.Type.Gold, itemNum.Num, ItemSource.GetTaskTypeSource(TemplateData.Type), true);
                }
                else
                {
                    GameSettings.Instance.PlayerSaveData.Inventory.Add(itemNum.ItemId, itemNum.Num,
                        ItemSource.GetTaskTypeSource(TemplateData.Type));
                }
            }

            // This is set only after all prizes are handed out, and a repeated call then returns
            // at the state check.
            State = TaskState.TaskFinish;
            if (OnTaskStateChangeEvent != null)
            {
                OnTaskStateChangeEvent(this);
            }
        }

        /// <summary>
        /// This copies state and condition progress only. The template and the event subscribers
        /// stay as they are.
        /// </summary>
        public void Copy(Task o)
        {
            State = o.State;
            
            _condition.Copy(o._condition);
        }

    }
    #endregion

    #region Condition

    [JsonObject(MemberSerialization.OptIn)]
    public class TaskCondition
    {
        [JsonProperty]
        public bool IsFinish { get; protected set; }

        [JsonProperty]
        public DateTime DueTime { get; protected set; }

        /// <summary>
        /// Newtonsoft's ShouldSerialize convention means only timed conditions write DueTime.
        /// </summary>
        public bool ShouldSerializeDueTime()
        {
            return this is TaskUntilTimeCondition;
        }

        /// <summary>
        /// The JSON holds the plain int, and the backing field stays an ObscuredInt in memory.
        /// </summary>
        [JsonProperty]
        public int Counter
        {
            get { return _counter; }
            set
            {
                _counter = value;
            }
        }

        [JsonProperty]
        public int MaxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
            }
        }

        protected readonly TaskInfoTemplate _taskTemplateInfo;
        protected ObscuredInt _maxValue;
        protected ObscuredInt _counter = 0;

        public TaskCondition(TaskInfoTemplate taskTemplateInfo)
        {
            _taskTemplateInfo = taskTemplateInfo;
            DueTime = DateTime.MinValue;
            IsFinish = false;
        }
        
        public virtual ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            return ConditionResult.NotConcern;
        }
        
        public virtual ConditionResult Update(float time)
        {
            return ConditionResult.NotConcern;
        }

        /// <summary>
        /// Unknown condition types fall back to a count condition.
        /// </summary>
        public static TaskCondition CreateTaskCondition(TaskInfoTemplate info)
        {
            switch ((TaskConditionType) info.ConditionType)
            {
                case TaskConditionType.FreeGiftTask:
                    return new TaskUntilTimeCondition(info);
                case TaskConditionType.DestroyCountTask:
                case TaskConditionType.BulletUseCountTask:
                case TaskConditionType.NewItemCountTask:
                case TaskConditionType.AttrUpCountTask:
                case TaskConditionType.WeaponCountTask:
                    return new TaskCountCondition(info);
                case TaskConditionType.SpacialTask:
                    return new TaskSpecialCondition(info);
                case TaskConditionType.DailyDestroyItemCountTask:
                    return new TaskCountCondition(info);
                case TaskConditionType.DailyModeDestroyCountTask:
                case TaskConditionType.DailyClassicRanpageCountTask:
                case TaskConditionType.DailyArcadeFeverCountTask:
                case TaskConditionType.DailyComboCountTask:
                case TaskConditionType.DailyClassicNoMissTask:
                case TaskConditionType.DailySkeetPerfectTask:
                case TaskConditionType.DailyArcadeCombo5CountTask:
                case TaskConditionType.DailySkeetFarCountTask:
                case TaskConditionType.DailyClassicOneBloodTimeTask:
                    return new TaskLevelTypeCountCondition(info);
                case TaskConditionType.DailyScoreCountTask:
                    return new TaskScoreCondition(info);
                case TaskConditionType.DailyScoreAboveTask:
                    return new TaskScoreAboveCondition(info);
                case TaskConditionType.DailyWatchAdsTask:
                    return new TaskWatchAdsCondition(info);
                default:
                    return new TaskCountCondition(info);
            }
        }

        /// <summary>
        /// This leaves IsFinish as it is. The only shown caller clears the counter only when the
        /// task is not finished.
        /// </summary>
        public void ClearCounter()
        {
            _counter = 0;
        }

        protected void IncreaseCounter(int count = 1)
        {
            _counter += count;
            CheckIsFinish();
        }

        public void CheckIsFinish()
        {
            if (IsFinish)
            {
                return;
            }

            // The counter is clamped so progress never shows past the target. For example, with
            // MaxValue 10 and counter 9, IncreaseCounter(3) leaves 10 and sets IsFinish.
            if (_counter >= MaxValue)
            {
                _counter = MaxValue;
                IsFinish = true;
            }
        }

        public void Copy(TaskCondition o)
        {
            _counter = o._counter;
            IsFinish = o.IsFinish;
            DueTime = o.DueTime;
        }

    }

    /// <summary>
    /// Contains [condition value]
    /// [Time]
    /// </summary>
    public class TaskUntilTimeCondition : TaskCondition
    {
        private bool _prepareFlag;
        public TaskUntilTimeCondition(TaskInfoTemplate taskTemplateInfo) : base(taskTemplateInfo)
        {
            _maxValue = int.Parse(taskTemplateInfo.ConditionValue);
            
            if (DueTime == DateTime.MinValue)
            {
                // The base constructor has just set DueTime to MinValue, so this branch always
                // runs here. The deadline is the number of seconds in ConditionValue counted from
                // now; for example, "3600" gives a deadline one hour after construction. A saved
                // deadline comes back only through Copy.
                DueTime = DateTime.Now + new TimeSpan(((int)_maxValue)*TimeSpan.TicksPerSecond);
            }

            _prepareFlag = false;
        }

        public override ConditionResult Update(float time)
        {
            if (IsFinish)
            {
                return ConditionResult.NotConcern;
            }

            var cur = DateTime.Now;
            if (cur >= DueTime)
            {
                IsFinish = true;
                return ConditionResult.ConditionChanged;
            }
            // This reports one change when 60 seconds or less remain, and _prepareFlag keeps it
            // from repeating. Expiry then reports a second change. Counter never moves here, so
            // only the state-change event fires.
            if (cur.AddSeconds(60) >= DueTime && !_prepareFlag)
            {
                _prepareFlag = true;
                return ConditionResult.ConditionChanged;
            }
            return ConditionResult.NotConcern;
        }
    }

    public class TaskCountCondition : TaskCondition
    {
        private HashSet<int> _itemSet = new HashSet<int>();
        public TaskCountCondition(TaskInfoTemplate info) : base(info)
        {
            var infoItemArray = SimpleItemNum.ParseSimpleItemList(info.ConditionValue);
            // The first entry's Num is the target for the whole list.
            _maxValue = infoItemArray[0].Num;
            foreach (var simpleItemNum in infoItemArray)
            {
                if (simpleItemNum.ItemId == 0)
                {
                    continue;
                }
                _itemSet.Add(simpleItemNum.ItemId);
            }
        }

        public override ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            // The condition type number has to equal the GlobalEvent value that feeds it.
            if (_taskTemplateInfo.ConditionType != (int) eventId)
            {
                return ConditionResult.NotConcern;
            }

            // Entries with ItemId 0 are left out of the filter. An empty filter makes any Arg0
            // count.
            if (_itemSet.Count != 0 && !_itemSet.Contains(args.Arg0))
            {
                return ConditionResult.NotConcern;
            }
            
            IncreaseCounter();

            return ConditionResult.ConditionChanged;
        }
    }

    public class TaskSpecialCondition : TaskCondition
    {
        private SpecialTaskConditionType _specialType;
        public TaskSpecialCondition(TaskInfoTemplate info) : base(info)
        {
            var infoItemArray = SimpleItemNum.ParseSimpleItemList(info.ConditionValue);
            _maxValue = infoItemArray[0].Num;
            _specialType = (SpecialTaskConditionType) infoItemArray[0].ItemId;
        }

        public override ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            if (eventId != GlobalEvent.SpecialAchieveEvent)
            {
                return ConditionResult.NotConcern;
            }

            if ((int) _specialType != args.Arg0)
            {
                return ConditionResult.NotConcern;
            }
            
            IncreaseCounter();

            return ConditionResult.ConditionChanged;
        }
    }


    public class TaskLevelTypeCountCondition : TaskCondition
    {
        private PlayLevelType _levelType;
        public TaskLevelTypeCountCondition(TaskInfoTemplate info) : base(info)
        {
            var infoItemArray = SimpleItemNum.ParseSimpleItemList(info.ConditionValue);
            // An ItemId of 1 maps to PlayLevelType value 0. AnyLevel accepts events from every
            // level type.
            _levelType = (PlayLevelType)(infoItemArray[0].ItemId - 1);
            _maxValue = infoItemArray[0].Num;
        }

        public override ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            if ((int)eventId != _taskTemplateInfo.ConditionType)
            {
                return ConditionResult.NotConcern;
            }
            
            if (_levelType != (PlayLevelType) args.Arg0 && _levelType != PlayLevelType.AnyLevel)
            {
                return ConditionResult.NotConcern;
            }
            
            IncreaseCounter();

            return ConditionResult.ConditionChanged;
        }
    }

    public class TaskScoreCondition : TaskCondition
    {
        private PlayLevelType _levelType;
        public TaskScoreCondition(TaskInfoTemplate info) : base(info)
        {
            var infoItemArray = SimpleItemNum.ParseSimpleItemList(info.ConditionValue);
            _levelType = (PlayLevelType)(infoItemArray[0].ItemId - 1);
            _maxValue = infoItemArray[0].Num;
        }

        public override ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            if ((int)eventId != _taskTemplateInfo.ConditionType)
            {
                return ConditionResult.NotConcern;
            }
            
            if (_levelType != (PlayLevelType) args.Arg0 && _levelType != PlayLevelType.AnyLevel)
            {
                return ConditionResult.NotConcern;
            }
            
            IncreaseCounter(args.Arg1);

            return ConditionResult.ConditionChanged;
        }
    }

    public class TaskScoreAboveCondition : TaskCondition
    {
        private PlayLevelType _levelType;
        public TaskScoreAboveCondition(TaskInfoTemplate info) : base(info)
        {
            var infoItemArray = SimpleItemNum.ParseSimpleItemList(info.ConditionValue);
            _levelType = (PlayLevelType)(infoItemArray[0].ItemId - 1);
            _maxValue = infoItemArray[0].Num;
        }

        public override ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            if ((int)eventId != _taskTemplateInfo.ConditionType)
            {
                return ConditionResult.NotConcern;
            }
            
            if (_levelType != (PlayLevelType) args.Arg0 && _levelType != PlayLevelType.AnyLevel)
            {
                return ConditionResult.NotConcern;
            }

            // Only a single result at or above the target counts, and adding that score finishes
            // the task in one event. For example, with MaxValue 5000, a score of 6200 clamps to
            // 5000 and finishes.
            if (args.Arg1 < MaxValue)
            {
                return ConditionResult.NotConcern;
            }
            
            IncreaseCounter(args.Arg1);
            
            return ConditionResult.ConditionChanged;
        }
    }

    public class TaskWatchAdsCondition : TaskCondition
    {
        public TaskWatchAdsCondition(TaskInfoTemplate info) : base(info)
        {
            var infoItemArray = SimpleItemNum.ParseSimpleItemList(info.ConditionValue);
            _maxValue = infoItemArray[0].Num;
        }

        public override ConditionResult OnEventHappen(GlobalEvent eventId, GlobalEventArgs args)
        {
            if (eventId != GlobalEvent.DailyWatchAds)
            {
                return ConditionResult.NotConcern;
            }

            IncreaseCounter();

            return ConditionResult.ConditionChanged;
        }
    }

    #endregion


}
