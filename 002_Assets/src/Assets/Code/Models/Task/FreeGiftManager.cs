/*
 * Runs free-gift tasks as a chain. CheckRefresh starts the chain from the first FreeTask template,
 * but only when no task is held. When a task finishes, it is removed and the template named by its
 * NextTaskId, if found, is added in its place. CheckAfterLoad replays finishing for tasks loaded
 * as finished, so the chain moves past them.
 */
using Code.Settings;
using Code.Settings.PlayerData;
using Assets.Code.Core;
using Assets.Code.TemplateData;
using Assets.Code.Models.Task;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace Assets.Code.Models.Task
{
    public class FreeGiftManager : TaskManager
    {
        //------------------------- Public Functions ------------------------$
        #region Public

        public override void CheckRefresh()
        {
            Logger.LogFormat("Free gift refresh");

            // This early return keeps a chain already in progress, for example one restored from a
            // save, from being restarted at the first template.
            if (_taskDictionary.Count > 0)
            {
                Logger.LogFormat("free gift already running");
                return;
            }
            
            var tasks = TemplateDataManager.TaskInfoTemplateManager.GetByTaskType(TaskType.FreeTask);
            
            if(tasks != null && tasks.Count > 0)
            {
                AddTask(tasks[0], true);
            }
        }

        #endregion
        
        //------------------------- Protected Functions ------------------------$
        #region Protected

        protected override void OnTaskStateChange(Task task)
        {
            base.OnTaskStateChange(task);
            
            if (task.State == TaskState.TaskFinish)
            {
                // The finished task is removed before its successor is added. If no successor is
                // added, the manager is left empty and the next CheckRefresh restarts from
                // tasks[0].
                RemoveTask(task.TemplateData.TaskId);
                // A NextTaskId of 0 marks the end of the chain.
                if (task.TemplateData.NextTaskId != 0)
                {
                    var templateInfo =
                        TemplateDataManager.TaskInfoTemplateManager.GetByTaskId(task.TemplateData.NextTaskId);
                    if (templateInfo != null)
                    {
                        AddTask(templateInfo, false);
                    }
                }
            }
        }
        
        protected override void CheckAfterLoad()
        {
            foreach (var keyValuePair in _taskDictionary)
            {
                Logger.LogFormat("check if task finish, id={0}", keyValuePair.Key);
                var task = keyValuePair.Value;
                // A task saved as finished is passed through OnTaskStateChange here so it is
                // removed and its successor added.
                if (task.State == TaskState.TaskFinish)
                {
                    OnTaskStateChange(task);
                }
            }
        }
        #endregion
    }
}
