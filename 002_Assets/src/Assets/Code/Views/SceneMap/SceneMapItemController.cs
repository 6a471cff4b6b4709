/*
 * Shows one scene-map entry and handles choosing it. UpdateBy stores an ItemContext and draws it
 * as unlocked (white icon, lock panel hidden) or locked (grey icon, lock panel shown, condition
 * text cleared), then loads its icon. OnSelected passes the context to OnSelect when the toggle
 * turns on. OnUseCheckAction returns true for unlocked items; for a locked gold-unlock item it
 * tries a purchase and, if that succeeds, marks the item unlocked, redraws it and selects it.
 * Either way, success also switches the background to the item's scene. Context must be set,
 * normally through UpdateBy, before OnUseCheckAction runs, since it is read without a null check.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Code.Core;
using Assets.Code.Views.FloatingWindow;
using Code.Settings;
using Code.TemplateData;
using SmartLocalization;

namespace Assets.Code.Views.SceneMap
{
    public class ItemContext
    {
        public int ItemId;
        public string IconPath;
        public string Name;
        public string SceneName;
        public ItemState State;
        public string Description = string.Empty;
        public ProductTemplateData ProductData;
        public Func<bool> OnUseCheck;
    }

    public enum ItemState
    {
        Unlocked,
        Locked
    }

    public class SceneMapItemController : MonoBehaviour
    {
        public ItemContext Context;
        public Image SceneIcon;
        public GameObject LockPanel;
        public Text UnlockCondition;
        public Action<ItemContext> OnSelect;


        private static string _pathPrefix = "Prefabs/UIPrefabs/Scene/";
        // Use this for initialization
        void Start()
        {

        }

        public void OnSelected(bool isOn)
        {
            if (isOn && OnSelect != null)
            {
                OnSelect(Context);
            }
        }

        public void UpdateBy(ItemContext context)
        {
            Context = context;
            if (Context.State == ItemState.Unlocked)
            {
                //成功解锁
                LockPanel.SetActive(false);
                SceneIcon.color = Color.white;
            }
            else
            {
                //未解锁
                LockPanel.SetActive(true);
                UnlockCondition.text = string.Empty;
                SceneIcon.color = Color.gray;
            }
            // The icon comes from a loaded prefab's Image component, not a sprite asset; the path
            // is the prefix plus IconPath, e.g. IconPath "A" loads "Prefabs/UIPrefabs/Scene/A".
            SceneIcon.sprite = Resources.Load<Image>(_pathPrefix + context.IconPath).sprite;
        }

        public bool OnUseCheckAction()
        {
            var success = false;
            if (Context.State == ItemState.Unlocked)
            {
                success = true;
            }
            else
            {
                // Only gold unlocks are handled; any other unlock type leaves success false and
                // changes nothing.
                switch (Context.ProductData.UnlockConditionType)
                {
                    case UnlockType.UnlockByGold:
                        var result = GameSettings.Instance.PlayerSaveData.ProductData.BuyItem(Context.ItemId);                      
                        if (result)
                        {
                            SoundManager.Instance.PlaySingleSfxOneShot(SoundType.PurchaseSound);
                            // The state is set before UpdateBy so the redraw shows the unlocked
                            // look, and listeners in OnSelected then receive the updated context.
                            Context.State = ItemState.Unlocked;
                            UpdateBy(Context);
                            OnSelected(true);
                            success = true;
                        }
                        else
                        {
                            SoundManager.Instance.PlaySingleSfxOneShot(SoundType.InsufficientSound);
                            success = false;
                        }
                        break;
                    default:
                        break;
                }
            }
            if (success)
            {
                // Runs only on success, for both items that were already unlocked and items just
                // bought.
                BackgroundSceneManager.Instance.ChangeBackground(Context.SceneName);

            }
            return success;
        }
    }
}
