/*
 * A hittable button that starts the play mode given by LevelType. Time and skeet buttons stay
 * locked, with a grey material, an invincible hit target and visible condition text, until the
 * saved classic accumulated score reaches that mode's unlock score. Other types skip this check
 * and become the hint's target. Hitting a locked button re-enables hits and replays its tween.
 * Hitting an unlocked one shrinks the title over one second and then raises DestroyEvent with
 * LevelType. The condition text is refreshed whenever the language changes.
 */
using System;
using DG.Tweening;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class StartGameButton : HitButtonController
{
    public event Action<Code.Settings.PlayLevelType> DestroyEvent;
    public Code.Settings.PlayLevelType LevelType;
    public Text ConditionText;
    public Transform TitleTrans;
    public Material ObjectMaterial;
    private DOTweenAnimation _myTweenAnimation;

    public override void Start()
    {
        base.Start();

        if (LevelType == Code.Settings.PlayLevelType.TimeLevel)
        {
            var maxNumber = Code.Settings.GameSettings.Instance.MaxArcadeUnlockScore;
            var curNumber = Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore;
            // Locked while the score is below the target: with an unlock score of 500, a score of
            // 499 stays locked and 500 opens it.
            if (maxNumber > curNumber)
            {
                ConditionText.gameObject.SetActive(true);
                ObjectMaterial.color = Color.gray;
                // Called directly so the text is filled at once; the handler ignores its argument.
                OnChangeLanguage(null);
                HitController.Invincible = true;
                // Fetched only on the locked path, which is the only path where HandleHitEvent
                // restarts the tween.
                _myTweenAnimation = GetComponent<DOTweenAnimation>();
            }
            else
            {
                ConditionText.gameObject.SetActive(false);
                ObjectMaterial.color = Color.white;
                HitController.Invincible = false;
            }
        }
        else if (LevelType == Code.Settings.PlayLevelType.SkeetLevel)
        {
            var maxNumber = Code.Settings.GameSettings.Instance.MaxSkeetUnlockScore;
            var curNumber = Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore;
            if (maxNumber > curNumber)
            {
                ConditionText.gameObject.SetActive(true);
                ObjectMaterial.color = Color.gray;
                OnChangeLanguage(null);
                HitController.Invincible = true;
                _myTweenAnimation = GetComponent<DOTweenAnimation>();
            }
            else
            {
                ConditionText.gameObject.SetActive(false);
                ObjectMaterial.color = Color.white;
                HitController.Invincible = false;
            }
        }
        else
        {
            // Other level types skip the unlock check.
            Assets.Code.Views.Common.HintController.Instance.Target = HitController.transform;
        }

        LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Subscribed for every level type in Start, so it is removed here, with a null check on
        // the manager first.
        if (LanguageManager.Instance != null)
        {
            LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
        }
    }

    public override void HandleHitEvent()
    {
        if (HitController.Invincible)
        {
            // A locked button accepts hits again and plays only its feedback tween; no level
            // starts.
            SetCanHit(true);
            _myTweenAnimation.DORestart();
        }
        else
        {
            // Invoke finds the method by name, so renaming DoDestroyEvent means changing this
            // string. The one-second delay matches the title's one-second shrink.
            Invoke("DoDestroyEvent", 1);
            TitleTrans.DOScale(Vector3.zero, 1);
        }
    }

    private void DoDestroyEvent()
    {
        if (DestroyEvent != null)
        {
            DestroyEvent(LevelType);
        }
    }

    private void OnChangeLanguage(LanguageManager thisLanguageManager)
    {
        if (ConditionText != null)
        {
            if (LevelType == Code.Settings.PlayLevelType.TimeLevel)
            {
                var maxNumber = Code.Settings.GameSettings.Instance.MaxArcadeUnlockScore;
                var curNumber = Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore;
                // The localized format receives the current score as {0} and the unlock score as
                // {1}.
                Assets.Code.Utils.MyUtils.UpdateText(ConditionText,
                    string.Format(LanguageManager.Instance.GetTextValue("Arcade_unlock"), curNumber, maxNumber));
            }
            else if (LevelType == Code.Settings.PlayLevelType.SkeetLevel)
            {
                var maxNumber = Code.Settings.GameSettings.Instance.MaxSkeetUnlockScore;
                var curNumber = Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore;
                Assets.Code.Utils.MyUtils.UpdateText(ConditionText,
                    string.Format(LanguageManager.Instance.GetTextValue("Skeet_unlock"), curNumber, maxNumber));
            }
        }
    }
}
