/*
 * Shows a short-lived row for each daily task whose counter or state changes, and removes rows
 * that have had no update for a few seconds. Change events from the daily task manager either
 * update an existing row at once or queue the task. TaskChecker, run once per second, creates rows
 * for queued tasks and then destroys rows whose expiry time has passed. Rows are keyed by the
 * template's TaskId, so there is at most one row per task id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Models.Task;
using Code.Settings;
using SmartLocalization;

namespace Assets.Code.Views.Battle
{
    public class TaskPanelController : MonoBehaviour
    {
        public GameObject ItemPrefab;
        /// <summary>
        /// Maps a task id to its on-screen row; entries are added and removed only in TaskChecker.
        /// </summary>
        private Dictionary<int, TaskPanelItemController> PanelDict = new Dictionary<int, TaskPanelItemController>();

        /// <summary>
        /// Tasks that still need a row; as a HashSet, repeated events for the same Task object
        /// before the next check queue it only once.
        /// </summary>
        private HashSet<Task> _addList = new HashSet<Task>();

        void Start()
        {
            GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.OnTaskCounterChangedEvent += OnTaskCounterChanged;
            GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.OnTaskStateChangeEvent += OnTaskCounterChanged;

            // TaskChecker runs immediately and then once per second; InvokeRepeating finds the
            // method by its name string, so renaming the method stops the timer.
            InvokeRepeating("TaskChecker", 0, 1);
        }

        void OnDestroy()
        {
            GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.OnTaskCounterChangedEvent -= OnTaskCounterChanged;
            GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.OnTaskStateChangeEvent -= OnTaskCounterChanged;
        }

        private void OnTaskCounterChanged(Task obj)
        {
            Logger.Log("Task counter changed");
            if (!PanelDict.ContainsKey(obj.TemplateData.TaskId))
            {
                _addList.Add(obj);
            }
            else
            {
                var controller = PanelDict[obj.TemplateData.TaskId];
                // The progress text reads counter/max, for example "3/5", and the row is marked
                // complete once the counter reaches the maximum; UpdateBy also restarts the row's
                // expiry time.
                controller.UpdateBy(obj.TemplateData.TaskId, obj.TemplateData.Title, string.Format("{0}/{1}", obj.Condition.Counter, obj.Condition.MaxValue), obj.Condition.Counter >= obj.Condition.MaxValue);
            }
        }

        private void TaskChecker()
        {
            if (_addList.Count > 0)
            {
                foreach (var task in _addList)
                {
                    // Checked again because two different Task objects with the same TaskId can
                    // both be queued; the second is skipped rather than making Dictionary.Add
                    // throw.
                    if (!PanelDict.ContainsKey(task.TemplateData.TaskId))
                    {
                        var taskItem = Instantiate(ItemPrefab);
                        taskItem.transform.SetParent(transform);

                        // Scale is reset after reparenting because SetParent keeps the world
                        // transform by default, which can leave a non-unit local scale under the
                        // panel.
                        taskItem.transform.localScale = Vector3.one;

                        var controller = taskItem.GetComponent<TaskPanelItemController>();

                        controller.UpdateBy(task.TemplateData.TaskId, task.TemplateData.Title, string.Format("{0}/{1}", task.Condition.Counter, task.Condition.MaxValue), task.Condition.Counter >= task.Condition.MaxValue);

                        PanelDict.Add(task.TemplateData.TaskId, controller);
                    }
                }

                _addList.Clear();
            }

            // Expired rows are collected first and removed afterwards, because removing entries
            // from a Dictionary while enumerating it throws.
            List<TaskPanelItemController> itemRemoveList = new List<TaskPanelItemController>();
            foreach (var item in PanelDict)
            {
                // A task that keeps changing keeps pushing its row's expiry forward; a row left
                // alone disappears after TaskPanelItemController.MaxSeconds.
                if (item.Value.LeftTime <= DateTime.Now)
                {
                    itemRemoveList.Add(item.Value);
                }
            }

            foreach (var item in itemRemoveList)
            {
                PanelDict.Remove(item.TaskId);
                Destroy(item.gameObject);
            }
        }
    }
}
