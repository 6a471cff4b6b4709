/*
 * Skill collection window. RefreshList adds one toggle item per player skill template to
 * ContentGroup, shows "unlocked/total" in SkillCountText, and turns on the first item. SetTitle
 * fills the detail area with icon and description. For a locked skill it also lists the icons of
 * the items named in UnlockValue. SetTitle is called for the first item here and by each
 * SkillItemViewController when its toggle is selected.
 */
using Assets.Code.Utils;
using UnityEngine;
using UnityEngine.UI;

using Code.TemplateData;
using Code.Settings;
using System;

namespace Assets.Code.Views.SkillCollection
{
    public class SkillCollectionViewController : MonoBehaviour
    {
        public ToggleGroup ContentGroup;
        public GameObject ItemPrefab;
        public Image SelectedItemImage;
        public Text SelectedItemDescriptionText;
        public Text SelectedItemUnlockText;
        public GameObject UnlockConditionIconListPanel;
        public GameObject UnlockPanel;
        public GameObject GunIconImagePrefab;

        public Text SkillCountText;


        // Use this for initialization
        void Start()
        {
            RefreshList();
        }

        /// <summary>
        /// Items are appended to whatever children ContentGroup already has.
        /// </summary>
        public void RefreshList()
        {
            // Only the first skill in dictionary order gets its toggle turned on, and only that
            // skill drives SetTitle during the build.
            var isFirst = true;
            int skillCount = 0;
            foreach (var skillPair in TemplateDataManager.PlayerSkillDataManager.DataDictionary)
            {
                var skillData = skillPair.Value;
                var obj = Instantiate(ItemPrefab, ContentGroup.transform);
                SkillItemViewController con = obj.GetComponent<SkillItemViewController>();
                con.SetSkill(skillData);

                if (GameSettings.Instance.PlayerSaveData.MySkillData.IsUnlock(skillPair.Key))
                {
                    // For example, 4 unlocked skills out of 10 templates shows "4/10".
                    skillCount++;
                }

                // Gives the item a way back to SetTitle when it is selected.
                con.ViewController = this;
                var toggle = obj.GetComponent<Toggle>();
                toggle.group = ContentGroup;
                // Removing before adding keeps a single OnSelected registration on the toggle.
                toggle.onValueChanged.RemoveListener(this.OnSelected);
                toggle.onValueChanged.AddListener(OnSelected);
                // The item's own toggle listener is added in its Start, which has not yet run at
                // this point. Setting isOn here therefore does not reach the item, and SetTitle is
                // called directly below.
                toggle.isOn = isFirst;

                if (isFirst)
                {
                    isFirst = false;
                    this.SetTitle(skillData);
                    
                }
            }
            this.SkillCountText.text = string.Format("{0}/{1}", skillCount, TemplateDataManager.PlayerSkillDataManager.DataDictionary.Count);
        }

        void OnSelected(bool selected)
        {
            if (!selected)
            {
                return;
            }
        }

        public void SetTitle(global::Code.TemplateData.PlayerSkillTemplateData skillData)
        {
            // Without detail data, the detail area keeps whatever it showed before.
            var detailData = TemplateDataManager.PlayerSkillDataManager.GetDetailTemplateData(skillData);
            if (detailData == null)
            {
                return;
            }

            // The sprite comes from the Image on the cached prefab at the detail's Icon path.
            SelectedItemImage.sprite = ResourceCache.Load<Image>(detailData.Icon).sprite;
            this.SelectedItemDescriptionText.text = detailData.GetDescription();

            var isUnlock = GameSettings.Instance.PlayerSaveData.MySkillData.IsUnlock(skillData.SkillId);

            if (!isUnlock)
            {
                UnlockPanel.SetActive(true);

                // UnlockValue is split on '=' and each piece is treated as an item id. Pieces that
                // are not integers, or that name an unknown item, are skipped. For example,
                // "a=17=21" tries 17 and 21.
                var values = skillData.UnlockValue.Split('=');

                // Icons from the previous selection are removed, so switching between locked
                // skills does not pile them up.
                for (int i = UnlockConditionIconListPanel.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(UnlockConditionIconListPanel.transform.GetChild(i).gameObject);
                }

                foreach (var itemIdStr in values)
                {
                    int itemId;
                    if (!int.TryParse(itemIdStr, out itemId))
                    {
                        continue;
                    }
                    var itemInfo = TemplateDataManager.ItemTemplateManager.Get(itemId);
                    if (itemInfo == null)
                    {
                        continue;
                    }
                    var iconPanel = Instantiate(GunIconImagePrefab, UnlockConditionIconListPanel.transform);
                    var iconImage = iconPanel.GetComponent<Image>();
                    iconImage.sprite = ResourceCache.Load<Image>("Prefabs/UIPrefabs/Common/" + itemInfo.Icon).sprite;
                }
            }
            else
            {
                // For an unlocked skill, only the panel is hidden. The icon list under it is left
                // as it was.
                UnlockPanel.SetActive(false);
            }
        }

        public void OnBack()
        {
            WindowManager.Instance.CloseWindow("SkillCollection", null);
        }


        void OnEnable()
        {
            // Paired with OnDisable, so the back button closes this window only while it is
            // enabled.
            GameController.Instance.RegisterBackButton(this.OnBack);
        }

        void OnDisable()
        {
            GameController.Instance.UnRegisterBackButton(this.OnBack);
        }
    }
}
