using Assets.Code.Utils;
using Code.Settings;
using Code.TemplateData;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Views.SkillCollection
{
    public class SkillLevelUnlockViewController : MonoBehaviour
    {
        public Text CurrentLevelText;
        public Image Progress;

        private SkillPackGetLevelTemplateData _currentLevel;

        void Start()
        {
            this.RefreshCondition();
        }

        public void RefreshCondition()
        {
            var levels = TemplateDataManager.SkillPackGetLevelDataManager.GetLevelsForPlayType(PlayLevelType.NormalLevel);
            // Assumes at least one level exists for normal play.
            var level = levels[0];
            var last = level.UnlockValue;
            // Walks the chain to the first locked level, or to the final one, while last keeps the
            // unlock value of the level before it.
            while (level.NextLevel != null)
            {
                if (!level.IsUnlock)
                {
                    break;
                }
                last = level.UnlockValue;
                level = level.NextLevel;
            }
            this._currentLevel = level;
            this.CurrentLevelText.text = this._currentLevel.Level.ToString();
            if (this._currentLevel.NextLevel == null && this._currentLevel.IsUnlock)
            {
                this.Progress.fillAmount = 1;
            }
            else
            {
                // Progress runs from the previous level's unlock value to this one's: previous 10,
                // this 20, 15 owned gives 0.5.
                this.Progress.fillAmount = (float)(GameSettings.Instance.PlayerSaveData.ProductData.OwnedCount - last) / (this._currentLevel.UnlockValue - last);
            }
        }

        public void OnClick()
        {
            
            var message = "当前已到最高级别!";
            // The exact negation of the full-bar check above.
            if (this._currentLevel.NextLevel != null || !this._currentLevel.IsUnlock)
            {
                message = string.Format("需要解锁{0}把枪后升级!", this._currentLevel.UnlockValue - GameSettings.Instance.PlayerSaveData.ProductData.OwnedCount);
            }
            FloatingWindow.FloatingWindowController.SimpleFloatPrompt(message, FloatingWindow.FloatingWindowType.Green);

        }
    }
}
