using Code.Settings.Product;
using Code.TemplateData;
using SmartLocalization;
using Code.Settings;
using Code.Settings.PlayerData;
using Assets.Code.Views.FloatingWindow;
using Assets.Code.Views;
using Assets.Code.Core;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
namespace Assets.Code.Views
{
    public class PropertyItemController : MonoBehaviour
    {
        public Button UpgradeButton;
        public Text Level;
        public Scrollbar LevelScrollbar;
        public Text Name;
        public Text Description;
        public NumberLabelController NumberController;
        public Image Icon;
        public ProprtyItemContext Context;
        // Use this for initialization
        void Start()
        {
        }

        public void UpdateBy(ProprtyItemContext context)
        {
            var top = TemplateDataManager.AttributeLevelDataManager.GetTopLevel(context.Attr);
            Context = context;
            Level.text = "Lv. " + context.Level;
            Name.text = LanguageManager.Instance.GetTextValue("Property_" + context.Name);
            Description.text = LanguageManager.Instance.GetTextValue("Property_" + context.Description);
            // Float cast keeps this from integer division, and the clamp caps the bar at full.
            // Example: level 3 with top 10 gives 0.3, and level 12 gives 1.
            LevelScrollbar.size = (float)(Mathf.Clamp(context.Level, 0, top)) / top;
            // At or above the top level, the upgrade button is hidden and no cost is shown. This
            // means Get below is only asked for levels under top.
            if (context.Level >= top)
            {
                UpgradeButton.gameObject.SetActive(false);
                Level.text = "Lv. Max";
            }
            else
            {
                var template = TemplateDataManager.AttributeLevelDataManager.Get(context.Attr, context.Level);
                NumberController.UpdateBy(template.Cost, (int)ItemId.Gold);
            }
            // The icon is taken from the Image on a prefab whose path ends in the attribute value.
            Icon.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Property/" + context.Attr).sprite;

        }

        public void Upgrade()
        {
            // The saved level is upgraded first. The local Context.Level is only bumped when that
            // succeeds, so the display never runs ahead of save data.
            var success = GameSettings.Instance.PlayerSaveData.PlayerAttributeLevelData.UpgradeLevel(Context.Attr);
            if (success)
            {

                SoundManager.Instance.PlaySingleSfxOneShot(SoundType.UpgradeSound);
                Context.Level++;
                // UpdateBy redraws from the incremented level, which may switch the item to "Lv.
                // Max".
                UpdateBy(Context);
                GameSettings.ScheduleSave();
                FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Purchase_succeed"),
                    FloatingWindowType.Green);
                // The attribute is passed as its int value in Arg0.
                GlobalNofitier.Instance.Send(GlobalEvent.AttrUpCountEvent, new GlobalEventArgs {Arg0 = (int) Context.Attr});
            }
            else
            {
                SoundManager.Instance.PlaySingleSfxOneShot(SoundType.InsufficientSound);

                FloatingWindowController.SimpleFloatPrompt(LanguageManager.Instance.GetTextValue("Purchase_failed_nomoney"),
                    FloatingWindowType.Red);
            }
        }
    }
}
