using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Core.PlayerSkill;
using Assets.Code.Core.Window;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Code.TemplateData;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Views.PlayerSkill
{
    /// <summary>
    /// Skill pick window: shows randomly generated skills as toggles and adds the chosen one.
    /// </summary>
    public class PlayerSkillSelectViewController : MonoBehaviour
    {
        public ToggleGroup IconToggleGroup;
        public GameObject ResumeCountDownPrefab;
        public Toggle[] ButtonList;
        public Text DescriptionText;
        public WindowContextInitializer WindowContext;
        public GameObject BackgroundPanel;
        private List<int> _skillIdList;
        private List<SkillTemplateBaseData> _skillTemplateDataList;
        
        /// <summary>
        /// Toggle names must parse as integers that index _skillIdList, or Convert.ToInt32 throws.
        /// </summary>
        public void OnOk()
        {
            Logger.EnableLog = true;
            Logger.Level = Logger.LogLevel.Debug;
            var toggles = IconToggleGroup.ActiveToggles().ToArray();
            Logger.LogFormat("all active toggle count: {0}", toggles.Length);
            // Stays -1 when no toggle is active; then no skill is added, but the countdown is
            // still created.
            var index = -1;
            foreach (var toggle in toggles)
            {
                Logger.LogFormat("current active toggle name:{0}", toggle.name);
                index = System.Convert.ToInt32(toggle.name);
                break;
            }
            WindowManager.Instance.CloseWindow("SkillSelectUI");
            // Created whether or not a skill was picked.
            var resumeCountDownIns = Instantiate(ResumeCountDownPrefab);
            
            if (index != -1)
            {
                // 添加
                PlayerSkillManager playerSkillManager =
                    GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.PlayerSkillManager;
                playerSkillManager.AddPlayerSkill(_skillIdList[index]);
            }
        }

        public void OnSelectChange(bool selected)
        {
            if (selected)
            {
                RefreshSelectedSkill();
            }
        }
        private void Awake()
        {
            WindowContext.OnWindowInit += OnWindowOpen;
        }

        void Start ()
        {
            GenerateRandomSkill();
            BackgroundPanel.SetActive(false);
        }

        /// <summary>
        /// 生成随机技能
        /// </summary>
        void GenerateRandomSkill()
        {
            _skillIdList = new List<int>();
            PlayerSkillManager playerSkillManager =
                   GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.PlayerSkillManager;
            playerSkillManager.GenerateRandomSkill(_skillIdList);
            // Shows no more skills than there are buttons.
            int idListCount = Mathf.Min(_skillIdList.Count, ButtonList.Length);
            _skillTemplateDataList = new List<SkillTemplateBaseData>();
            // Hides every button first so unused ones stay hidden.
            foreach (var toggle in ButtonList)
            {
                toggle.gameObject.SetActive(false);
            }
            bool isFirstSelect = true;
            for (int i = 0; i < idListCount; i++)
            {
                SkillTemplateBaseData skillData = TemplateDataManager.PlayerSkillDataManager.GetDetailTemplateData(_skillIdList[i]);
                if (skillData == null)
                {
                    Logger.LogErrorFormat("skill detail data not found, skill id={0}", _skillIdList[i]);
                    // Stops at the first missing entry, so _skillTemplateDataList index i always
                    // matches button i.
                    break;
                }
                _skillTemplateDataList.Add(skillData);
                var toggle = ButtonList[i];
                toggle.gameObject.SetActive(true);
                // Only the first shown toggle starts on.
                toggle.isOn = isFirstSelect;
                toggle.onValueChanged.AddListener(OnSelectChange);
                toggle.group = IconToggleGroup;
                if (isFirstSelect)
                {
                    isFirstSelect = false;
                }
                var iconImg = toggle.transform.Find("Background/Icon").GetComponent<Image>();
                iconImg.sprite = ResourceCache.Load<Image>(skillData.Icon).sprite;
            }
            RefreshSelectedSkill();
        }

        void RefreshSelectedSkill()
        {
            SkillTemplateBaseData selectedSkillData = null;
            foreach (var toggle in IconToggleGroup.ActiveToggles())
            {
                int index = System.Convert.ToInt32(toggle.name);
                // Guards toggles whose index has no loaded skill data.
                if (index >= _skillTemplateDataList.Count)
                {
                     break;
                }
                selectedSkillData = _skillTemplateDataList[index];
                DescriptionText.text = selectedSkillData.GetDescription();
                break;
            }
        }

        /// <summary>
        /// The context must be a boxed Vector3, or the cast throws.
        /// </summary>
        void OnWindowOpen(object context)
        {
            var pos = (Vector3) context;
            transform.position = pos;
            transform.localScale = 0.2f * Vector3.one;
        }

        public void StartPause()
        {
            GlobalNofitier.Instance.Send(GlobalEvent.GamePauseEvent, GlobalEventArgs.DefaultNothing);
        }

        /// <summary>
        /// Reveals the background only once the open animation finishes.
        /// </summary>
        public void OnAnimaionFinish()
        {
            BackgroundPanel.SetActive(true);
        }
    }
}
