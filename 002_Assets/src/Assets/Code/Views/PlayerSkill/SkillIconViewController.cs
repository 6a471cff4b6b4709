/*
 * Shows one skill's icon and runs its cooldown display. Start passes the inspector's SkillId to
 * SetSkillId, which picks the icon. StartCd begins a countdown, and Update ticks it down each
 * frame, refreshing the mask and text until FinishCd hides the mask.
 */
using Assets.Code.Utils;
using Code.TemplateData;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Views.PlayerSkill
{
    public class SkillIconViewController : MonoBehaviour
    {
        public Image SkillIcon;
        public int SkillId;
        public Image Mask;
        public Text CountDownText;
        private SkillTemplateBaseData _skillData;
        private float _currentCd = 0f;
        private float _maxCd = 0f;
        private void Start()
        {
            SetSkillId(SkillId);
        }

        public void SetSkillId(int skillId)
        {
            _skillData = TemplateDataManager.PlayerSkillDataManager.GetDetailTemplateData(skillId);
            // An unknown id leaves SkillId and the icon as they were, though _skillData is now
            // null.
            if (_skillData == null)
            {
                return;
            }
            SkillId = skillId;
            SkillIcon.sprite = ResourceCache.Load<Image>(_skillData.Icon).sprite;
        }



        public void StartCd(float time)
        {
            _maxCd = _currentCd = time;
            Mask.gameObject.SetActive(true);
        }

        public void FinishCd()
        {
            _currentCd = 0f;
            UpdateProgress();
            Mask.gameObject.SetActive(false);
        }

        void UpdateProgress()
        {
            string txtArg;
            // Under one second the text shows one decimal (0.46 gives "0.5"); otherwise it shows
            // whole seconds (2.7 gives "3").
            if (_currentCd< 1)
                txtArg = "0.0";
            else
            {
                txtArg = "0";
            }
            CountDownText.text = _currentCd.ToString(txtArg);
            // The fill shrinks with the fraction of time left: 1.5 of 3 seconds gives 0.5.
            Mask.fillAmount = _currentCd/_maxCd;
        }

        void Update()
        {
            if (_currentCd > 0)
            {
                _currentCd -= Time.deltaTime;
                if (_currentCd <= 0)
                {
                    _currentCd = 0f;
                    FinishCd();
                }
                UpdateProgress();
            }
        }
    }
}
