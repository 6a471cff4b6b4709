/*
 * Builds the daily task list window. On Start it runs the daily refresh-date check, removes any
 * old rows under Parent, and instantiates one ItemPrefab row per entry in the player's daily task
 * dictionary. Each row receives a DailyTaskItemContext. The back button is hooked only while the
 * component is enabled. ForceRefresh asks the task manager to refresh and then rebuilds every row.
 */
using UnityEngine;
using UnityEngine.UI;

using Code.Settings;
using Assets.Code.Utils;
using Assets.Code.Views;
using Assets.Code.Views.Common;
using Assets.Code.Models;
using Assets.Code.Models.Task;
using PlayerData = Code.Settings.PlayerData;

public class DailyTaskController : MonoBehaviour
{
    public Transform Parent;
    public GameObject ItemPrefab;

    // Use this for initialization
    void Start()
    {
        this.LoadDailyTasks();
        MyUtils.UpdateTextFont();
    }

    void OnEnable()
    {
        GameController.Instance.RegisterBackButton(this.OnBack);
    }
    void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(this.OnBack);
    }
    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("DailyTask");
    }

    private void LoadDailyTasks()
    {
        // The date check runs before the dictionary is read, so the rows are built from whatever
        // task state it leaves behind.
        GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CheckRefreshDate(RefreshDateType.DailyTaskDateType);
        var dict = GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.TaskDictionary;
        // Rows are numbered from 1 in the dictionary's enumeration order, so three tasks show "1",
        // "2" and "3".
        var index = 1;
        // Old rows are removed so that a rebuild from ForceRefresh does not stack new rows on top
        // of old ones. Destroy takes effect at the end of the frame.
        for (var i = Parent.childCount - 1; i >= 0; i--)
        {
            Destroy(Parent.GetChild(i).gameObject);
        }

        foreach (var taskPair in dict)
        {
            var context = new DailyTaskItemContext()
            {
                Number = index.ToString(),
                Name = SmartLocalization.LanguageManager.Instance.GetTextValue(taskPair.Value.TemplateData.Title),
                Description = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue(taskPair.Value.TemplateData.Description), taskPair.Value.Condition.MaxValue),
                Current = taskPair.Value.Condition.Counter,
                Max = taskPair.Value.Condition.MaxValue,
                MyTask = taskPair.Value,
            };
            index++;
            var go = Instantiate(ItemPrefab);
            go.transform.SetParent(Parent);
            // SetParent keeps world scale by default, so local scale is reset to one to match the
            // parent.
            go.transform.localScale = Vector3.one;

            var itemController = go.GetComponent<DailyTaskItemController>();
            itemController.UpdateBy(context);
            
        }
    }

    public void ForceRefresh()
    {
        // The manager refreshes first, so the rebuild reads the new tasks.
        GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.ForceRefresh();
        this.LoadDailyTasks();
    }
}

namespace Assets.Code.Views
{
    /// <summary>
    /// Carries the data for one row. ItemNum is not set by the list. DailyTaskItemController fills
    /// it from the task's first prize.
    /// </summary>
    public class DailyTaskItemContext
    {
        public int Current;
        public int Max;
        public string Name;
        public string Description;
        public string Number;
        public PlayerData.SimpleItemNum ItemNum;
        public Task MyTask;
    }

}
