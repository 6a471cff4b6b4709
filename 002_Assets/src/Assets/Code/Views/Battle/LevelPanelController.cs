/*
 * Shows the player's level number, a mask whose fill shrinks as experience builds up, and a
 * skill-pack animation that plays while the global skill-pack count is non-zero. Start subscribes
 * to the player model's experience-change and level-up events and to the global notifier, and
 * OnDestroy removes the same three handlers from the same sources.
 */
using Code.TemplateData;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Core;
using Code.Settings;

namespace Assets.Code.Views.Battle
{
    public class LevelPanelController : MonoBehaviour
    {
        public Image MaskImage;

        public Text LevelText;

        public Image SkillPackImage;

        public DOTweenAnimation SkillPackEnableAnimation;
        // Use this for initialization
        void Start()
        {
            var playerModel = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel;
            playerModel.OnExpChangeEvent += OnExpChange;
            playerModel.OnLevelUpEvent += OnLevelUp;
            
            GlobalNofitier.Instance.OnEvent += OnGlobalEvent;
        }

        void OnDestroy()
        {
            GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.OnExpChangeEvent -= OnExpChange;
            GameController.Instance.ViewWrapper.MyGameModel.PlayerModel.OnLevelUpEvent -= OnLevelUp;
            
            GlobalNofitier.Instance.OnEvent -= OnGlobalEvent;
        }

        private void OnExpChange(int exp, SkillPackGetLevelTemplateData currentLevelData)
        {
            LevelText.text = currentLevelData.Level.ToString();
            // The mask covers the part of the level's required experience not yet earned: with exp
            // 30 of a level needing 120, fillAmount is 1 - 0.25 = 0.75; the float cast keeps the
            // ratio from being cut to zero by integer division.
            MaskImage.fillAmount = 1.0F - (float)exp / currentLevelData.Exp;
        }

        private void OnLevelUp(int exp, SkillPackGetLevelTemplateData currentLevelData)
        {
            // A level-up clears the mask completely; the next experience change sets it again from
            // the new level's data.
            MaskImage.fillAmount = 0;
        }
        
        private void OnGlobalEvent(GlobalEvent e, GlobalEventArgs args)
        {
            switch (e)
            {
                case GlobalEvent.GameSkillPackEvent:
                    var count = args.Arg0;
                    // A count of zero pauses the tween and sets the animated transform's scale
                    // back to one, so any scale the tween had applied is undone; any other count
                    // resumes playback.
                    if (count == 0)
                    {
                        SkillPackEnableAnimation.DOPause();
                        SkillPackEnableAnimation.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        SkillPackEnableAnimation.DOPlay();
                    }
                    break;
            }

        }
    }
}
