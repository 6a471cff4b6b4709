/*
 * Holds a single task row: its task id, its localized title and progress text, and an expiry time
 * MaxSeconds after its latest update, which the owning panel compares with the current time to
 * decide when to destroy it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Assets.Code.Views.Battle
{
    public class TaskPanelItemController : MonoBehaviour
    {
        public Text Title;
        public Text Content;
        public int TaskId;

        public static long MaxSeconds = 3;

        private DateTime _leftTime;

        public DateTime LeftTime
        {
            get { return _leftTime; }
        }

        void Start()
        {
            // A freshly instantiated row gets UpdateBy before Start runs, so this stamp replaces
            // that one and measures MaxSeconds from the row's first frame.
            _leftTime = DateTime.Now + new TimeSpan(MaxSeconds * TimeSpan.TicksPerSecond);
        }

        public void UpdateBy(int taskId, string title, string content, bool isComplete = false)
        {
            TaskId = taskId;
            // The title is a localization key; a null or empty key leaves the previous title text.
            if (!String.IsNullOrEmpty(title))
            {
                Title.text = LanguageManager.Instance.GetTextValue(title);
            }

            _leftTime = DateTime.Now + new TimeSpan(MaxSeconds * TimeSpan.TicksPerSecond);
            Content.text = content;
            
            // Completion only turns both texts green; a later call with isComplete false does not
            // turn them back.
            if (isComplete)
            {
                Title.color = Color.green;
                Content.color = Color.green;
            }
        }
    }
}
