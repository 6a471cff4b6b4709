/*
 * One tile in the skill collection. SetSkill shows the skill's icon, the "new" marker and a locked
 * or unlocked look from save data. Turning the tile's toggle on clears the skill's new flag in
 * save data, hides the marker and asks the owning SkillCollectionViewController to show this
 * skill's details. ViewController must therefore be set before the first selection.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Utils;

using Code.TemplateData;
using Code.Settings;

namespace Assets.Code.Views.SkillCollection
{
    public class SkillItemViewController : MonoBehaviour
    {
        public Image Icon;
        public GameObject NewTip;
        public PlayerSkillTemplateData SkillData;
        public Toggle ToggleButton;
        [HideInInspector]
        public SkillCollectionViewController ViewController;
        public Image LockImage;
        public Image BackgroundImage;
        public Sprite LockBackground;
        /// <summary>
        /// Holds the prefab's own background. Awake runs during Instantiate, before RefreshList
        /// calls SetSkill, so this captures the sprite before any lock sprite is swapped in.
        /// </summary>
        private Sprite _unlockBackground;
        
        void Awake()
        {
            this._unlockBackground = this.BackgroundImage.sprite;
        }

        // Use this for initialization
        void Start()
        {
            // Remove before add avoids a double registration. OnDestroy removes the listener
            // again.
            ToggleButton.onValueChanged.RemoveListener(this.OnSelected);
            ToggleButton.onValueChanged.AddListener(OnSelected);
        }

        void OnDestroy()
        {
            ToggleButton.onValueChanged.RemoveListener(this.OnSelected);
        }

        private SkillTemplateBaseData _detailData;

        public void SetSkill(global::Code.TemplateData.PlayerSkillTemplateData skillData)
        {
            SkillData = skillData;
            _detailData = TemplateDataManager.PlayerSkillDataManager.GetDetailTemplateData(skillData);

            // A failed icon load is logged, and setup still goes on to set the new marker and the
            // lock state.
            try
            {
                if (_detailData != null)
                {
                    Icon.sprite = ResourceCache.Load<Image>(_detailData.Icon).sprite;
                }
            }
            catch (System.Exception)
            {
                Logger.LogErrorFormat("load icon fail, skill={0}, icon={1}", skillData.SkillSubId, _detailData.Icon);
            }
            // The marker shows when save data flags the skill as new.
            NewTip.SetActive(GameSettings.Instance.PlayerSaveData.MySkillData.IsNew(skillData.SkillId));
            this.SetLockState(!GameSettings.Instance.PlayerSaveData.MySkillData.IsUnlock(skillData.SkillId));
        }

        public void OnSelected(bool selected)
        {
            // Only the toggle being turned on acts. A deselection is ignored.
            if (!selected)
            {
                return;
            }
            GameSettings.Instance.PlayerSaveData.MySkillData.UnsettNew(this.SkillData.SkillId);
            NewTip.SetActive(false);
            ViewController.SetTitle(this.SkillData);
        }

        private void SetLockState(bool isLocked)
        {
            this.LockImage.gameObject.SetActive(isLocked);

            // Locked tiles get a gray icon tint and the lock background. Unlocked tiles get a
            // white tint and the background saved in Awake.
            if (isLocked)
            {
                this.Icon.color = Color.gray;
                this.BackgroundImage.sprite = this.LockBackground;
            }
            else
            {
                this.Icon.color = Color.white;
                this.BackgroundImage.sprite = this._unlockBackground;
            }
        }
    }
}
