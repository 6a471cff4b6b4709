using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Views.Battle;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Controllers;
using Code.Settings;
using Com.LuisPedroFonseca.ProCamera2D;
using SmartLocalization;
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Time-mode battle view with Furious, Ice and DoubleScore level effects.
/// </summary>
public class GameViewMode2Controller : GameViewController
{
    public GameObject IceEffect;
    public Animator DoubleEffect;
    public TextMeshProUGUI DoubleScoreText; 
    public GameObject FuriousEffect;
    public Text TimeText;
    public AudioClip EnterFuriousClip;
    public AudioClip EnterDoubleClip;

    private List<ParticleSystem> _furiousEffects = new List<ParticleSystem>();
    private Color _blueColor = new Color(128f / 255f, 213f / 255f, 1f);

    public override void Start()
    {
        SetWalls();
        MyGameModel.PlayerModel.OnScoreChangeEvent += OnPlayerScore;
        MyGameModel.PlayerModel.OnDoubleScoreDeltaChangeEvent += OnDoubleScore;
        MyGameModel.PlayerModel.OnAttributeUpdate += OnAttributeChange;
        RegisterHandlers();

        _standbyGunPosition = GunPosition.transform.position;
        InitPrefab();
        HideBattleUI();

        MyGameModel.ResetForGameStart(false);

        GlowController = Camera.main.GetComponent<MK.Glow.MKGlowFree>();
        LevelController.Instance.FeverModel.OnFeverStateChange += FeverModel_OnFeverStateChange;
        LevelController.Instance.FeverModel.OnFeverComboCountChange += FeverModel_OnFeverComboCountChange;
        (LevelController.Instance as TimeModeLevelController).OnLevelFinishEvent += OnLevelFinishEvent;
        _uiSpawnPool = CoinController.UiPrefabPool;
        LevelController.Instance.CurrentLevel.FuriouSpecialEffect.EffectChangeEvent += OnFurious;
        LevelController.Instance.CurrentLevel.IceEffect.EffectChangeEvent += OnFreeze;
        LevelController.Instance.CurrentLevel.DoubleScoreEffect.EffectChangeEvent += OnDouble;
        AccelerometerManager.Instance.OnShakeEvent += OnReload;
        UiPosition.Instance.RandomGunIndicator = SwitchGunButton.gameObject;
        _originSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1;
        // The particle list must be filled before the OnFurious call below uses it.
        _furiousEffects = FuriousEffect.GetComponentsInChildren<ParticleSystem>().ToList();
        // Applies the current effect states, since an effect already on would raise no change
        // event for these new subscriptions.
        OnFurious(LevelController.Instance.CurrentLevel.FuriouSpecialEffect.IsOn);
        OnFreeze(LevelController.Instance.CurrentLevel.IceEffect.IsOn);
        OnDouble(LevelController.Instance.CurrentLevel.DoubleScoreEffect.IsOn);
        ShowBattleUI();
        UnregisterProgress();
    }

    public override void OnDestroy()
    {
        GameController.Instance.ViewWrapper.UnregisterViewController();
        MyGameModel.PlayerModel.OnScoreChangeEvent -= OnPlayerScore;
        MyGameModel.PlayerModel.OnAttributeUpdate -= OnAttributeChange;
        MyGameModel.PlayerModel.OnDoubleScoreDeltaChangeEvent -= OnDoubleScore;
        UnregisterHandlers();
        AccelerometerManager.Instance.OnShakeEvent -= OnReload;
        if (LevelController.Instance != null && null != LevelController.Instance.FeverModel)
        {
            LevelController.Instance.CurrentLevel.FuriouSpecialEffect.EffectChangeEvent -= OnFurious;
            LevelController.Instance.CurrentLevel.IceEffect.EffectChangeEvent -= OnFreeze;
            LevelController.Instance.CurrentLevel.DoubleScoreEffect.EffectChangeEvent -= OnDouble;
            LevelController.Instance.FeverModel.OnFeverStateChange -= FeverModel_OnFeverStateChange;
            LevelController.Instance.FeverModel.OnFeverComboCountChange -= FeverModel_OnFeverComboCountChange;
            (LevelController.Instance as TimeModeLevelController).OnLevelFinishEvent -= OnLevelFinishEvent;
        }
    }

    public override void OnAttributeChange(PlayerAttribute attr, int v)
    {
        switch (attr)
        {
            case PlayerAttribute.GrenadeCount:
                MyGameModel.GrenadeId = GameSettings.Instance.PlayerSaveData.EquipmentData.WeaponGrenade.ItemId;
                // The button is disabled at zero grenades. The icon is reloaded only for a
                // positive GrenadeId.
                if (v == 0)
                {
                    GrenadeButton.enabled = false;
                }
                else
                {
                    GrenadeButton.enabled = true;
                }

                if (MyGameModel.GrenadeId > 0)
                {
                    var itemTemplate = Code.TemplateData.TemplateDataManager.ItemTemplateManager.Get(MyGameModel.GrenadeId);
                    GrenadeImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + itemTemplate.Icon).sprite;
                    GrenadeImage.SetNativeSize();
                }
                GrenadeCount.text = v.ToString();
                break;
        }
    }

    public override void OnPlayerScore(PlayerModel player, int score)
    {
        ScoreText.text = string.Format("{0}", score);
        ScoreText.transform.DOComplete();

        // Uses the time-mode record, which is raised only in GameFinishing.
        var topScore = GameSettings.Instance.PlayerSaveData.MyRecordData.HighestTimeScore;
        if (topScore < score)
        {
            TopScoreText.transform.DOComplete();
            TopScoreText.color = _highscoreColor;
            TopScoreText.text = LanguageManager.Instance.GetTextValue("Title_newsore");
            TopScoreText.transform.DOScale(Vector3.one*1.05f, 0.1f).SetEase(Ease.OutSine).SetUpdate(true).OnComplete(() => { TopScoreText.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.InSine).SetUpdate(true); });
        }
        ScoreText.transform.DOPunchScale(Vector3.one * 0.3f, 0.2f, 1, 1f).SetUpdate(true);
    }

    /// <summary>
    /// This mode never offers reborn. The result is only tips or new score.
    /// </summary>
    public override void GameFinishing()
    {
        GlobalNofitier.Instance.Send(GlobalEvent.GameFinishingEvent, GlobalEventArgs.DefaultNothing);
        var score = MyGameModel.PlayerModel.Score;
        var context = new BattleUIContext();
        context.CurrentScore = score;
        context.IsHighScore = false;
        context.Type = BattleUIType.TipsType;

        if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestTimeScore < score)
        {
            context.Type = BattleUIType.NewScoreType;
        }

        if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestTimeScore < score)
        {
            context.IsHighScore = true;
            GameSettings.Instance.PlayerSaveData.MyRecordData.HighestTimeScore = score;
            GameSettings.ScheduleSave();
        }
        WindowManager.Instance.OpenWindow("BattleUI", null, null, context, LoadSceneMode.Additive);
    }

    public override void GameRestart(bool isReborn = false)
    {
        ShowBattleUI();
        StopTimeScale();
        TopScoreText.text = LanguageManager.Instance.GetTextValue("Game_best") + " " + GameSettings.Instance.PlayerSaveData.MyRecordData.HighestTimeScore;
        ScoreText.text = "0";
        MyGameModel.ResetForGameStart(isReborn);
        CheckGun();
        OnGunsUpdate();
        CurrentGun.ResetGunClips();
        MoveToGameStartPosition();
        DestroyAllSpecialEvent();
        // Visuals are re-synced with whatever effects are on after the restart.
        OnFurious(LevelController.Instance.CurrentLevel.FuriouSpecialEffect.IsOn);
        OnFreeze(LevelController.Instance.CurrentLevel.IceEffect.IsOn);
        OnDouble(LevelController.Instance.CurrentLevel.DoubleScoreEffect.IsOn);
    }

    private void OnLevelFinishEvent(TimeModeLevelController controller)
    {
        GameFinishing();
    }

    private void OnFurious(bool isOn)
    {
        foreach (var ps in _furiousEffects)
        {
            if (isOn)
            {
                ps.Play(true);
            }
            else
            {
                // StopEmitting lets particles already alive finish instead of clearing them.
                ps.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
        }
        if (isOn)
        {
            SoundManager.Instance.PlaySingleSfxOneShot(EnterFuriousClip);
            // Sent on every switch to on, including the initial call from Start.
            GlobalNofitier.Instance.Send(GlobalEvent.DailyArcadeFeverEvent, new GlobalEventArgs()
            {
                Arg0 = (int)GameController.Instance.LevelType
            });
        }
    }

    private void OnFreeze(bool isOn)
    {
        IceEffect.SetActive(isOn);
        TimeText.color = isOn ? _blueColor : Color.white;
    }

    private void OnDouble(bool isOn)
    {
        // Both triggers are cleared first so a trigger left over from a quick toggle can't fire
        // the opposite animation afterward.
        DoubleEffect.ResetTrigger("MoveIn");
        DoubleEffect.ResetTrigger("MoveOut");
        DoubleEffect.SetTrigger(isOn ? "MoveIn" : "MoveOut");

        // The normal score texts are hidden while the double-score counter is shown.
        ScoreText.gameObject.SetActive(!isOn);
        TopScoreText.gameObject.SetActive(!isOn);

        if (isOn)
        {
            // The counter restarts on every entry into double score.
            _totalDoubleScore = 0;
            DoubleScoreText.text = "0";
            SoundManager.Instance.PlaySingleSfxOneShot(EnterDoubleClip);
        }
    }

    private int _totalDoubleScore = 0;
    private void OnDoubleScore(PlayerModel model, int score)
    {
        // 加倍分数都是偶数, 直接 /2 就行
        _totalDoubleScore += score/2;

        // Example: a delta of 20 adds 10. An odd delta would lose its remainder to integer
        // division.
        DoubleScoreText.text = _totalDoubleScore.ToString();
    }
}
