/*
 * Renders one daily task row from a DailyTaskItemContext: number, name, description, "Current/Max"
 * progress text and a progress bar. The receive button and the reward label change with the task's
 * state. OnReceive sends the prize, then re-renders from the same context, so the row picks up the
 * task's new state.
 */
using UnityEngine;
using UnityEngine.UI;

using Code.TemplateData;
using Code.Settings;
using Assets.Code.Views.Common;
using SmartLocalization;
using Assets.Code.Utils;
using Assets.Code.Models.Task;
namespace Assets.Code.Views
{
    public class DailyTaskItemController : MonoBehaviour
    {
        public Button ReceiveButton;
        public Text Number;
        public Text Name;
        public Text Description;
        public Text ProgressText;
        public Scrollbar ProgressBar;
        public NumberLabelController NumberController;
        public DailyTaskItemContext Context;

        public void UpdateBy(DailyTaskItemContext context)
        {
            this.Context = context;
            Number.text = context.Number;
            Name.text = context.Name;
            Description.text = context.Description;
            ProgressText.text = string.Format("{0}/{1}", context.Current, context.Max);
            // The ratio is clamped to 0..1. For example, Current 7 and Max 5 gives 1.4, which
            // fills the bar at 1.
            ProgressBar.size = Mathf.Clamp01((float)context.Current / context.Max);

            // Only the first prize entry is shown, and it is stored back into the shared context.
            this.Context.ItemNum = context.MyTask.TemplateData.Prize[0];
            var image = this.ReceiveButton.GetComponent<Image>();
            // Running and finished tasks both hide the button and make it non-interactive. A
            // running task shows the reward amount, and a finished task shows the localized
            // "received" label with no item id.
            if (this.Context.MyTask.State == TaskState.TaskRunning)
            {
                this.ReceiveButton.interactable = false;
                image.enabled = false;
                NumberController.UpdateBy(this.Context.ItemNum.Num, this.Context.ItemNum.ItemId);
            }
            else if (this.Context.MyTask.State == TaskState.TaskFinish)
            {
                this.ReceiveButton.interactable = false;
                image.enabled = false;
                NumberController.UpdateBy(LanguageManager.Instance.GetTextValue("Rwd_received"), null);
            }
            else
            {
                // Any other state leaves the button as the prefab or an earlier call set it and
                // only shows the reward.
                NumberController.UpdateBy(this.Context.ItemNum.Num, this.Context.ItemNum.ItemId);
            }
        }


        public void OnReceive()
        {
            Context.MyTask.SendPrize(this.gameObject);
            // Re-rendering after SendPrize lets the state branches above reflect any change the
            // prize call made to the task.
            this.UpdateBy(this.Context);
        }
    }
}
