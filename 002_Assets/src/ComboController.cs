/*
 * Uses a scrollbar's size as the fever bar. Outside fever, it fills with the combo count. When
 * fever starts, it fills completely and drains over the configured fever time. When fever ends, it
 * empties within half a second. The handlers are hooked to the level's FeverModel in Start and
 * unhooked in OnDestroy.
 */
using Assets.Code.Models;
using Code.Views.Emotion;
using Code.Settings;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ComboController : ProgressItemBase
{
    public Scrollbar ScrollBar;
    public Transform EmotionPanel;
    public EmotionController EmotionController;
    private bool _isFever;
    public GameObject[] CheerEmotions;
    private Tweener _feverDownTweener;
    private Tweener _feverStopTweener;
    private int _lastCombo;

    private void Awake()
    {
        RegisterProgress();
    }

    void Start () 
    {
        LevelController.Instance.FeverModel.OnFeverStateChange += FeverModel_OnFeverStateChange;
        LevelController.Instance.FeverModel.OnFeverComboCountChange += FeverModel_OnFeverComboCountChange;
        UnregisterProgress();
	}

    void OnDestroy()
    {
        // Skips unsubscribing when the level controller is already gone, for example during scene
        // teardown.
        if (LevelController.Instance == null) return;

        LevelController.Instance.FeverModel.OnFeverStateChange -= FeverModel_OnFeverStateChange;
        LevelController.Instance.FeverModel.OnFeverComboCountChange -= FeverModel_OnFeverComboCountChange;
    }

    private void FeverModel_OnFeverStateChange(FeverModel arg1, FeverModel.FeverState arg2, FeverModel.FeverTrigger arg3)
    {
        if (arg2 == FeverModel.FeverState.Fever)
        {
            _isFever = true;
            ScrollBar.size = 1;
            ClearTweeners();
            // Drains the bar from 1 to 0 over FeverConfig.FeverTimeS seconds. Any earlier tween is
            // killed first so the two cannot fight over the bar's size.
            _feverDownTweener = DOTween.To(x =>
            {
                ScrollBar.size = x;
            }, 1, 0, GameConfig.Instance.FeverConfig.FeverTimeS);

            EmotionController.Play(EmotionController.EmotionType.Good, 3, true);
        }
        else if (arg2 == FeverModel.FeverState.Initial || arg2 == FeverModel.FeverState.Normal)
        {
            ClearTweeners();
            // Empties the bar from its current size in 0.5 s. _isFever stays true until the tween
            // ends, so combo updates cannot refill the bar while it drains.
            _feverStopTweener = DOTween.To(x=>
            {
                ScrollBar.size = x;
            }, ScrollBar.size, 0, 0.5f).OnComplete(()=>
            {
                _isFever = false;
            });
        }
    }

    private void FeverModel_OnFeverComboCountChange(FeverModel arg1, int arg2)
    {
        if (_isFever) return;

        int feverCheckCombo = arg1.FeverNeedComboCount;
        // Fill is the combo divided by the combo needed for fever, clamped to 0..1. For example, 3
        // of 10 gives 0.3, and 12 of 10 gives 1.
        float value = Mathf.Clamp01((float)arg2 / feverCheckCombo);

        ScrollBar.size = value;
        _lastCombo = arg2;
    }

    private void ClearTweeners()
    {
        if (_feverDownTweener != null)
        {
            _feverDownTweener.Kill();
        }

        if (_feverStopTweener != null)
        {
            _feverStopTweener.Kill();
        }
    }
}
