using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Gun;
using Assets.Code.Gun.SpecialSkill;
using Assets.Code.Models;
using Assets.Code.Utils;
using Assets.Code.Views;
using Assets.Code.Views.Battle;
using Assets.Code.Views.PlayerSkill;
using Code.Gun;
using Code.Item;
using Code.Settings;
using Code.Settings.Equipment;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using PathologicalGames;
using SmartLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using MK.Glow;
using Umeng;
using Random = UnityEngine.Random;

#pragma warning disable 108 // new keyword hiding

public class GameViewController : ProgressItemBase
{
    public Image GrenadeImage;
    public Image NextGunImage;
    public Button SwitchGunButton;
    public Text GrenadeCount;
    public Button GrenadeButton;
    public GameObject LeftWall;
    public GameObject RightWall;
    public GameObject TopWall;
    public Button GunModeSwitchButton;
    public Text ScoreText;
    public Text TopScoreText;
    public GameObject StartPanel;
    public List<GameObject> NeedHideUIList = new List<GameObject>();
    public GameObject DoubleShotTextPrefab;
    public GameObject CombosComboTextPrefab;
    public GameObject CriticalShotTextPrefab;
    public GameObject GainScorePrefab;
    public GameObject GunPosition;
    public GameObject GrenadePosition;
    public Canvas RootCanvas;
    public FrontSightContorller MyFrontSight;
    public MKGlowFree GlowController;
    public Camera MyCamera;

    public float MaxScreenShakeStrength = 1f;
    public float ScreenShakeDuration = 0.2f;

    public GameObject SkillPanel;

    public Transform SpecialSkillPromptParent;

    protected HittedController _hitObject;
    protected float _currentShakeTime;
    protected bool _isFinish;
    /// <summary>
    /// 216/255 is about 0.85 green, which with full red and no blue gives a gold tint.
    /// </summary>
    protected Color _highscoreColor = new Color(1f, 216 / 255f, 0f);
    private GlobalEventArgs _args = new GlobalEventArgs();
    public GameModel MyGameModel;

    public event Action<int, int> OnHpChanged;
    public event Action<int> OnMaxHpChanged;
    public event Action OnTimeScaleStarted;
    public event Action OnTimeScaleStopped;
    public event Action OnBombHurted;

    public int PrepareChangeGunId;
    protected int _nextGunId;
    public int NextGunId
    {
        get
        {
            return _nextGunId;
        }
        // Any id without a template, including 0, hides the switch button and shows the lock icon.
        set
        {
            _nextGunId = value;
            var itemTemplate = TemplateDataManager.ItemTemplateManager.Get(_nextGunId);
            if (itemTemplate != null)
            {
                SwitchGunButton.gameObject.SetActive(true);
                NextGunImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + itemTemplate.Icon).sprite;
            }
            else
            {
                NextGunImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/GunLock").sprite;
                SwitchGunButton.gameObject.SetActive(false);
            }
        }
    }

    protected Vector3 _leftX;
    public Vector3 LeftX
    {
        get { return this._leftX; }
    }

    protected Vector3 _rightX;
    public Vector3 RightX
    {
        get { return this._rightX; }
    }

    public GunController CurrentGun
    {
        get { return GameController.Instance.ViewWrapper.CurrentGun; }
    }

    protected GameObject _coinPrefab;
    protected GameObject _generalItemPrefab;

    protected Vector3 _standbyGunPosition;
    public Vector3 StandbyGunPosition { get { return _standbyGunPosition; } }

    protected SpawnPool _uiSpawnPool;

    protected EquipmentSlot _originSlot;

    void Awake()
    {
        GameController.Instance.ViewWrapper.RegisterViewController(this);
        RegisterProgress();
    }

    public virtual void Start()
    {
        SetWalls();

        MyGameModel.PlayerModel.OnScoreChangeEvent += OnPlayerScore;

        MyGameModel.PlayerModel.OnAttributeUpdate += OnAttributeChange;
        MyGameModel.PlayerModel.OnDieEvent += OnPlayerDie;
        
        RegisterHandlers();

        InitPrefab();

        _standbyGunPosition = GunPosition.transform.position;
        // The start panel stays hidden while the model is reset and handlers are wired, and is
        // shown again at the end of Start.
        HideBattleUI();
        MyGameModel.ResetForGameStart(false);
        GlowController = Camera.main.GetComponent<MKGlowFree>();
        LevelController.Instance.FeverModel.OnFeverStateChange += FeverModel_OnFeverStateChange;
        LevelController.Instance.FeverModel.OnFeverComboCountChange += FeverModel_OnFeverComboCountChange;
        _uiSpawnPool = CoinController.UiPrefabPool;

        AccelerometerManager.Instance.OnShakeEvent += OnReload;

        UiPosition.Instance.RandomGunIndicator = SwitchGunButton.gameObject;
        
        // Aiming is forced to the plane raycast for this view on every start.
        GameConfig.Instance.AimMethod = GameConfig.AimMethodType.RayCastOnPlane;
        // The slot equipped at start is the reference for what counts as the original gun versus a
        // temporary one.
        _originSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1;

        ShowBattleUI();

        UnregisterProgress();
    }

    protected void RegisterHandlers()
    {
        MyGameModel.PlayerModel.OnAttributeRecalculateEvent += OnAttributeRecalucate;
        // Removing before adding keeps repeated registration from subscribing a handler twice.
        MyGameModel.PlayerModel.PlayerSkillManager.OnPlayerSkillListChangeEvent -= OnPlayerSkillChange;
        MyGameModel.PlayerModel.PlayerSkillManager.OnPlayerSkillListChangeEvent += OnPlayerSkillChange;

        MyGameModel.PlayerModel.PlayerSkillManager.OnSpecialSkillAdd -= OnSpecialSkillAdd;
        MyGameModel.PlayerModel.PlayerSkillManager.OnSpecialSkillAdd += OnSpecialSkillAdd;

        GameController.Instance.BackButtonHook = BackAction;
    }

    protected void UnregisterHandlers()
    {
        MyGameModel.PlayerModel.PlayerSkillManager.OnPlayerSkillListChangeEvent -= OnPlayerSkillChange;
        MyGameModel.PlayerModel.OnAttributeRecalculateEvent -= OnAttributeRecalucate;
        MyGameModel.PlayerModel.PlayerSkillManager.OnSpecialSkillAdd -= OnSpecialSkillAdd;

        GameController.Instance.BackButtonHook = null;
    }

    protected void BackAction()
    {
        OnPause();
    }

    public virtual void OnDestroy()
    {
        GameController.Instance.ViewWrapper.UnregisterViewController();
        MyGameModel.PlayerModel.OnScoreChangeEvent -= OnPlayerScore;
        
        MyGameModel.PlayerModel.OnAttributeUpdate -= OnAttributeChange;
        MyGameModel.PlayerModel.OnDieEvent -= OnPlayerDie;
        UnregisterHandlers();

        AccelerometerManager.Instance.OnShakeEvent -= OnReload;

        // LevelController or its FeverModel may already be gone during teardown.
        if (LevelController.Instance != null && LevelController.Instance.FeverModel != null)
        {
            LevelController.Instance.FeverModel.OnFeverStateChange -= FeverModel_OnFeverStateChange;
            LevelController.Instance.FeverModel.OnFeverComboCountChange -= FeverModel_OnFeverComboCountChange;
        }
    }

    void Update()
    {
        // controll screen shake
        if (_currentShakeTime > 0)
        {
            // The timer keeps running down past zero. Only a positive value counts as shaking.
            _currentShakeTime -= Time.deltaTime;
        }
    }

    protected virtual void MoveToGameStartPosition()
    {
        Logger.Log("Stat Move Camera");
        var v = _standbyGunPosition;
        v.z = 6f;
        // The generation plane is set to z = 6 before the walls and item generator are
        // recalibrated against it.
        ItemGenerator.Instance.ItemGenerateZ = 6f;

        // SetUpdate(true) makes these tweens run on unscaled time, so slow motion or a paused
        // timescale does not stall them.
        GunPosition.transform.DOMove(v, 1f).SetUpdate(true);
        ProCamera2DShake.Instance.StopShaking();
        MyCamera.transform.DORotate(new Vector3(0, 0, 0), 1, RotateMode.Fast).OnComplete(()=>
        {
            ProCamera2DShake.Instance.ResetOriginRotation();
            ItemGenerator.Instance.ReCaliberateByCamera();
        }).SetUpdate(true);
        // When the smooth move ends, ProCamera2D and the camera are snapped to the same position,
        // and walls are recomputed for the new view and plane.
        ProCamera2D.Instance.MoveCameraSmoothlyToPosition(new Vector2(0, 4.5f), 1f, () =>
        {
            ItemGenerator.Instance.ReCaliberateByCamera();
            GlobalNofitier.Instance.Send(GlobalEvent.GameReadyEvent, GlobalEventArgs.DefaultNothing);
            var cameraTransform = Camera.main.transform;
            var cameraPos = new Vector3(0, 4.5f, GameSettings.CameraZPos);
            ProCamera2D.Instance.transform.localPosition = cameraPos;
            cameraTransform.localPosition = cameraPos;
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(new Vector2(0, 4.5f));
            SetWalls();
        });
        GameConfig.Instance.AutoAimAngle = GameSettings.Instance.PlayerSaveData.MyRecordData.IsAutoAimOn;
    }
    
    protected virtual void MoveToGameEndPosition()
    {
        GunPosition.transform.DOMove(_standbyGunPosition, 1f).SetUpdate(true);
        ProCamera2DShake.Instance.StopShaking();
        MyCamera.transform.DORotate(new Vector3(0, 0, 0), 1, RotateMode.Fast).OnComplete(() =>
        {
            ProCamera2DShake.Instance.ResetOriginRotation();
        }).SetUpdate(true);
        ProCamera2D.Instance.MoveCameraSmoothlyToPosition(new Vector2(0, 1.8f), 1f, () =>
        {
            var cameraTransform = Camera.main.transform;
            var cameraPos = new Vector3(0, 1.8f, GameSettings.CameraZPos);
            ProCamera2D.Instance.transform.localPosition = cameraPos;
            cameraTransform.localPosition = cameraPos;
            ProCamera2D.Instance.MoveCameraInstantlyToPosition(new Vector2(0, 1.8f));
        });
    }

    protected void InitPrefab()
    {
        if (GainScorePrefab == null)
        {
            GainScorePrefab = ResourceCache.Load<GameObject>("Prefabs/UIPrefabs/GainNumber");
        }
        _coinPrefab = ResourceCache.Load<GameObject>("Prefabs/UIPrefabs/GoldFly");
        _generalItemPrefab = ResourceCache.Load<GameObject>("Prefabs/UIPrefabs/GeneralItemFly");
    }

    protected void SetWalls()
    {
        var w = Screen.width;
        var z = ItemGenerator.Instance.ItemGenerateZ;
        // The walls sit where the screen edges meet the item plane. Left uses the bottom-left
        // pixel, right uses the bottom-right, and top uses the top-left.
        _leftX = MyUtils.GetWorldPositionOnPlane(Camera.main, new Vector3(0, 0f), z);
        _rightX = MyUtils.GetWorldPositionOnPlane(Camera.main, new Vector3(w, 0f), z);
        var topPoint = MyUtils.GetWorldPositionOnPlane(Camera.main, new Vector3(0, Screen.height), z);

        LeftWall.transform.position = _leftX;
        RightWall.transform.position = _rightX;
        TopWall.transform.position = topPoint;
    }

    public void StartTimeScale()
    {
        if (OnTimeScaleStarted != null)
        {
            OnTimeScaleStarted();
        }
    }

    public void StopTimeScale()
    {
        if (OnTimeScaleStopped != null)
        {
            OnTimeScaleStopped();
        }
    }

    public void HurtByBomb()
    {
        // Slow time is cancelled before listeners hear of the bomb hit.
        GameController.Instance.CancelSlowTime(TimeScaleType.All);
        if (OnBombHurted != null)
        {
            OnBombHurted();
        }
    }

    bool _isFever;
    public void FeverModel_OnFeverStateChange(FeverModel arg1, FeverModel.FeverState arg2, FeverModel.FeverTrigger arg3)
    {
        if (arg2 == FeverModel.FeverState.Fever)
        {
            _isFever = true;
            GlowController.GlowIntensity = 0.15f;
            GlobalNofitier.Instance.Send(GlobalEvent.DailyClassicRanpageEvent, new GlobalEventArgs() {Arg0 = (int)GameController.Instance.LevelType});
        }
        else if (arg2 == FeverModel.FeverState.Normal)
        {
            // The glow fades from 0.3 to 0 over 0.5 s. _isFever is cleared only when the fade
            // completes, so combo progress cannot set the glow during the fade.
            DOTween.To((x) => GlowController.GlowIntensity = x, 0.3f, 0f, 0.5f).OnComplete(()=> {_isFever = false;});
        }
    }

    /// <summary>
    /// Below fever, glow tracks progress toward the combo count that triggers it, scaled to
    /// 0..0.15. For example, with 10 combos needed and 5 reached, intensity is 0.5 * 0.15 = 0.075.
    /// Counts past the target clamp to 0.15.
    /// </summary>
    public void FeverModel_OnFeverComboCountChange(FeverModel arg1, int arg2)
    {
        // While fever is on or its glow is fading out, combo updates must not overwrite the
        // intensity.
        if (_isFever)
        {
            return;
        }
        var needCount = GameConfig.Instance.FeverConfig.FeverNeedComboCount;
        var p = Mathf.Clamp01((float)arg2/needCount);
        GlowController.GlowIntensity = p*0.15f;
    }

    public void StartGunClipEmpty()
    {
        StartCoroutine(OnGunClipEmpty());
    }

    protected int _currentAmmuniationCount, _currentClipSize;
    /// <summary>
    /// The replacement is deferred to the end of the frame. It only runs when a temporary gun is
    /// held.
    /// </summary>
    public IEnumerator OnGunClipEmpty()
    {
        yield return new WaitForEndOfFrame();
		
        if (CurrentGun.ItemId != _originSlot.ItemId)
        {
            // OnReplaceGun replaces with NextGunId and then resets it to 0. The pending id is
            // saved and put back so a gun picked up earlier stays offered after the automatic
            // return to the original gun.
            var prevNextGunId = NextGunId;
            NextGunId = _originSlot.ItemId;
            OnReplaceGun();
            NextGunId = prevNextGunId;
        }
    }

    public void OnSwitchGun()
    {
        MyGameModel.ChangeGun();
    }

    public void OnReplaceGun()
    {
        CurrentGun.ThrowGunAway();
        CurrentGun.BuffManager.Reset();
        DestroyAllSpecialEvent();

        var itemTemplate = TemplateDataManager.ItemTemplateManager.Get(NextGunId);

        var prevId = CurrentGun.ItemId;

        // The original gun's ammunition and clip size are snapshotted only while it is still
        // current, before ReplaceGun changes CurrentGun. They are restored when the player
        // switches back to it.
        if (prevId == _originSlot.ItemId)
        {
            _currentAmmuniationCount = (int)MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount];
            _currentClipSize = (int)CurrentGun.CurrentAttribute()[GunAttribute.ClipSize];
        }

        // With no template for NextGunId, no replacement happens, and the flags and ammunition
        // below apply to the gun that is still current.
        if (itemTemplate != null)
        {
            MyGameModel.ReplaceGun(NextGunId);
        }

        // From here on CurrentGun is the newly equipped gun whenever ReplaceGun ran.
        CurrentGun.IsReplaced = true;

        if (NextGunId != _originSlot.ItemId)
        {
            Analytics.Event("clk_battle", "replace");
            CurrentGun.IsTempGun = true;
            MyGameModel.PlayerModel.UpdateAttributeBy(PlayerAttribute.AmmunitionCount, (int)CurrentGun.TempAmmunitionCount);
        }
        else if (NextGunId == _originSlot.ItemId)
        {
            CurrentGun.IsTempGun = false;
            CurrentGun.PrevClipSize = _currentClipSize;
            MyGameModel.PlayerModel.UpdateAttributeBy(PlayerAttribute.AmmunitionCount, _currentAmmuniationCount);
        }

        // This goes through the setter, so the switch button and next-gun icon are refreshed for
        // id 0.
        NextGunId = 0;
    }

    public void OnReload()
    {
        Analytics.Event("clk_battle", "reload");
        CurrentGun.StartReload();
    }

    public void OnThrowGrenade()
    {
        var grenadeId = GameSettings.Instance.PlayerSaveData.EquipmentData.WeaponGrenade.ItemId;
        // The dictionary indexer throws KeyNotFoundException if the equipped grenade id has no
        // template.
        var itemTemplate = TemplateDataManager.ItemTemplateManager.ItemDictionary[grenadeId];
        var modelName = itemTemplate.Model;
        GameObject grenadePrefab = Resources.Load<GameObject>("Prefabs/GunPrefabs/" + modelName);
        var grenadeModle = Instantiate(grenadePrefab);
        grenadeModle.transform.localScale = Vector3.one;
        grenadeModle.transform.localRotation = Quaternion.identity;
        grenadeModle.transform.position = GrenadePosition.transform.position;
        Analytics.Event("clk_battle", "grenade");
        // The new value is the current grenade count minus one.
        MyGameModel.PlayerModel.UpdateAttributeBy(PlayerAttribute.GrenadeCount, (int) MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.GrenadeCount] - 1);
        OnGrenadeCountChange();
    }

    public void OnSwitchGunMode()
    {
        this.CurrentGun.OnSpecialButtonClick();
    }

    public void OnGunGained(int id)
    {
        NextGunId = id;
    }

    public void OnGunsUpdate()
    {
        // With no grenade id the button is shown locked.
        if (MyGameModel.GrenadeId != 0)
        {
            GrenadeButton.gameObject.GetComponent<LockButtonStatus>().HandleLock(false);
        }
        else
        {
            GrenadeButton.gameObject.GetComponent<LockButtonStatus>().HandleLock(true);
        }
    }

    public virtual void OnAttributeChange(PlayerAttribute attr, int v)
    {
        
        switch (attr)
        {
            case PlayerAttribute.Hp:
                Logger.LogFormat("hp change:{0}", v);
                // Listeners never receive HP outside 0..MaxHp.
                v = Mathf.Clamp(v, 0, MyGameModel.PlayerModel.MaxHp);
                if(OnHpChanged != null)
                {
                    OnHpChanged(v, MyGameModel.PlayerModel.MaxHp);
                }
                break;
            case PlayerAttribute.GrenadeCount:
                MyGameModel.GrenadeId = GameSettings.Instance.PlayerSaveData.EquipmentData.WeaponGrenade.ItemId;
                // The button is disabled at zero grenades. The icon is only loaded for a positive
                // grenade id.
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
                    ItemInfoTemplate grenadeTemplate =  TemplateDataManager.ItemTemplateManager.Get(MyGameModel.GrenadeId);
                    GrenadeImage.sprite = Resources.Load<Image>("Prefabs/UIPrefabs/Common/" + grenadeTemplate.Icon).sprite;   
                    GrenadeImage.SetNativeSize();
                }
                GrenadeCount.text =  v.ToString();
                break;
        }
    }

    public void OnAttributeRecalucate(PlayerModel playerModel)
    {
        if (OnMaxHpChanged != null)
        {
            OnMaxHpChanged((int)playerModel.TotalAttribute[PlayerAttribute.Hp]);
        }
    }

    void OnPlayerDie(PlayerModel player)
    {
        if (OnHpChanged != null)
        {
            OnHpChanged(0, MyGameModel.PlayerModel.MaxHp);
        }

        GameFinishing();
    }

    public virtual void OnPlayerScore(PlayerModel player, int score)
    {
        ScoreText.text = string.Format("{0}", score);
        // Completing the previous tween first stops repeated punches from stacking scale.
        ScoreText.transform.DOComplete();
        var highestScore = GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore;
        // A new record shows the localized text, then grows to 1.05 and settles at 0.8.
        if (highestScore < score)
        {
            TopScoreText.transform.DOComplete();
            TopScoreText.color = _highscoreColor;
            TopScoreText.text = LanguageManager.Instance.GetTextValue("Title_newsore");
            TopScoreText.transform.DOScale(Vector3.one*1.05f, 0.1f).SetEase(Ease.OutSine).SetUpdate(true).OnComplete(()=>
            {
                TopScoreText.transform.DOScale(Vector3.one*0.8f, 0.2f).SetEase(Ease.InSine).SetUpdate(true);
            });
        }

        ScoreText.transform.DOPunchScale(Vector3.one*0.5f, 0.2f, 1, 1f).SetUpdate(true);
    }

    public void HideBattleUI()
    {
        StartPanel.SetActive(false);
    }

    public void ShowBattleUI()
    {
        StartPanel.SetActive(true);
        foreach (var ui in NeedHideUIList)
        {
            if (ui == SwitchGunButton.gameObject)
            {
                // Assigning the property to itself re-runs the setter. The switch button is then
                // shown only when the pending id has a template, instead of being forced active.
                NextGunId = NextGunId;
            }
            else
            {
                ui.SetActive(true);
            }
        }
    }
    
    public void ShowScoreUI()
    {
        StartPanel.SetActive(true);
        foreach (var ui in NeedHideUIList)
        {
            // Unlike ShowBattleUI, this hides the switch gun button too, whatever the pending gun.
            ui.SetActive(false);
        }
    }

    public virtual void GameFinishing()
    {
        GlobalNofitier.Instance.Send(GlobalEvent.GameFinishingEvent, GlobalEventArgs.DefaultNothing);

        ObscuredInt finalScore = MyGameModel.PlayerModel.Score;
        var context = new BattleUIContext();
        context.CurrentScore = finalScore;
        context.IsHighScore = false;
        var isNoAds = GameSettings.Instance.PlayerSaveData.MyStoreData.NoAds;
        var canReborn = GameController.Instance.CheckRebornStatus();

        // A reborn offer is only considered for scores above 56 when CheckRebornStatus returns
        // false. && binds tighter than ||, so the offer appears when a rewarded ad is loaded, or
        // when coin reborns remain without NoAds, or when free reborns remain with NoAds.
        if ((int)finalScore > 56 && !canReborn)
        {
            if (AdsManager.Instance.IsRewardLoaded(AdsManager.RebornId, true) ||
                !isNoAds && GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CoinRebornLeftCount > 0 ||
                isNoAds && GameSettings.Instance.PlayerSaveData.MyRefreshDateData.FreeRebornLeftCount > 0)
            {
                context.Type = BattleUIType.RebornType;
            }
            else
            {
                context.Type = BattleUIType.TipsType;
                // This compares against the stored record before it is overwritten below. The
                // window type must therefore be chosen before HighestScore is updated.
                if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore < (int) finalScore)
                {
                    context.Type = BattleUIType.NewScoreType;
                }
            }
        }
        else
        {
            context.Type = BattleUIType.TipsType;
            if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore < (int)finalScore)
            {
                context.Type = BattleUIType.NewScoreType;
            }
        }

        // IsHighScore is set here, independently of the window type. On the reborn path a new
        // record therefore gives RebornType with IsHighScore true.
        if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore < (int)finalScore)
        {
            context.IsHighScore = true;
            GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore = (int)finalScore;
            GameSettings.ScheduleSave();
        }
        WindowManager.Instance.OpenWindow("BattleUI", null, null, context, LoadSceneMode.Additive);
    }

    public void GameFinishReset()
    {
        HideBattleUI();
        MoveToGameEndPosition();
    }

    public void CheckGun()
    {
        if (CurrentGun.ItemId != _originSlot.ItemId)
        {
            // The ammunition count is captured here because OnReplaceGun only snapshots it when
            // the current gun is the original one. It then reapplies this value to the original
            // gun.
            _currentAmmuniationCount = (int)MyGameModel.PlayerModel.CurrentAttribute[PlayerAttribute.AmmunitionCount];
            NextGunId = _originSlot.ItemId;
            OnReplaceGun();
        }
    }

    public virtual void GameRestart(bool isReborn = false)
    {
        ShowBattleUI();
        // The max HP event is raised before the HP event so listeners scale HP against the new
        // maximum.
        StopTimeScale();
        TopScoreText.text = LanguageManager.Instance.GetTextValue("Game_best") + " " + GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore;
        ScoreText.text = "0";
        var playerModel = MyGameModel.PlayerModel;
        var hp = playerModel.MaxHp;
        //trigger a maxValue change event first;
        if (OnMaxHpChanged != null)
        {
            OnMaxHpChanged(hp);
        }
        if (OnHpChanged != null)
        {
            OnHpChanged(hp, hp);
        }

        // The model is reset before CheckGun, so the gun check and clip reset act on start-of-game
        // state.
        MyGameModel.ResetForGameStart(isReborn);
        CheckGun();
        CurrentGun.ResetGunClips();
        OnGunsUpdate();
        MoveToGameStartPosition();
        DestroyAllSpecialEvent();
    }

    public void GameReborn()
    {
        GameRestart(true);

        // Adding zero leaves the score unchanged. It lets the score display, set to "0" by
        // GameRestart, be refreshed if AddScore raises the score event.
        MyGameModel.PlayerModel.AddScore(0);
    }

    public void OnDoubleShot(Vector3 worldPos, int count)
    {
    }

    public void OnCombo(Vector3 worldPos, int count, int score)
    {
        var doubleShotPos = Camera.main.WorldToScreenPoint(worldPos);
        doubleShotPos = MyUtils.ClampPointInScreen(doubleShotPos);
        var doubleShotObj = _uiSpawnPool.Spawn(DoubleShotTextPrefab);
        var rectTransform = doubleShotObj.transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.pivot = new Vector2(0.5f, 0f);
        }
        // The popup is pushed 20-30 px in a random direction from the clamped hit point. The
        // position is stored so a following combos-combo text can appear at the same spot.
        doubleShotObj.position = (_lastComboPosition = doubleShotPos + (Vector3)Random.insideUnitCircle.normalized*Random.Range(20f, 30f));
        doubleShotObj.SetParent(RootCanvas.transform);
        doubleShotObj.localScale = DoubleShotTextPrefab.transform.localScale;
        var text = doubleShotObj.GetComponent<ComboViewController>();
        if (text != null)
        {
            string comboText = LanguageManager.Instance.GetTextValue("Game_combo");
            // Format arguments are reordered. count 3, score 150 shows "3 <combo word>" and "+150"
            // on the next line.
            text.Set(string.Format("{0} {2}\n+{1}", count, score, comboText), count);
        }

        if (count >= 2)
        {
            GlobalNofitier.Instance.Send(GlobalEvent.SpecialAchieveEvent, new GlobalEventArgs() {Arg0 = (int)Assets.Code.Models.Task.SpecialTaskConditionType.Combo2});
            GlobalNofitier.Instance.Send(GlobalEvent.DailyComboEvent, new GlobalEventArgs() {Arg0 = (int)GameController.Instance.LevelType});
        }

        // A count of 5 or more has already sent the Combo2 events above as well.
        if (count >= 5)
        {
            GlobalNofitier.Instance.Send(GlobalEvent.SpecialAchieveEvent, new GlobalEventArgs() {Arg0 = (int)Assets.Code.Models.Task.SpecialTaskConditionType.Combo5});
            var args = new GlobalEventArgs();
            args.Arg0 = (int)GameController.Instance.LevelType;
            GlobalNofitier.Instance.Send(GlobalEvent.DailyArcadeCombo5Event, args);
        }

        _args.Arg0 = count;
        CurrentGun.CheckEvent(GlobalEvent.GunShotCombo, _args);
        MyGameModel.PlayerModel.AddScore(score);
        _uiSpawnPool.Despawn(doubleShotObj, 2f);
    }

    private Vector3 _lastComboPosition;

    public void OnCombosCombo(Vector3 worldPos, int count, int score)
    {
        var doubleShotObj = _uiSpawnPool.Spawn(CombosComboTextPrefab);
        var rectTransform = doubleShotObj.transform as RectTransform;
        if (rectTransform != null)
        {
            // The bottom pivot of the combo text and the top pivot here place this text just below
            // the last combo popup.
            rectTransform.pivot = new Vector2(0.5f, 1f);
        }
        doubleShotObj.position = _lastComboPosition;
        doubleShotObj.SetParent(RootCanvas.transform);
        doubleShotObj.localScale = CombosComboTextPrefab.transform.localScale;
        var text = doubleShotObj.GetComponent<ComboViewController>();
        if (text != null)
        {
            // Counts outside 1..4 are clamped, so a count of 7 uses key "CombosCombo_4". An empty
            // lookup falls back to the generic text.
            var comboLevel = Mathf.Clamp(count, 1, 4);
            var textString = LanguageManager.Instance.GetTextValue("CombosCombo_" + comboLevel);
            if (string.IsNullOrEmpty(textString))
            {
                textString = LanguageManager.Instance.GetTextValue("Game_combo_beautiful");
            }
            text.Set(string.Format("{1}\n+{0}", score, textString), count);
        }
        MyGameModel.PlayerModel.AddScore(score);
        _uiSpawnPool.Despawn(doubleShotObj, 2f);
    }

    public void OnCriticalShot(Vector3 worldPos)
    {
        // Critical text is never shown in the skeet level.
        if (GameController.Instance.LevelType == PlayLevelType.SkeetLevel)
        {
            return;
        }
        var criticalObj = _uiSpawnPool.Spawn(CriticalShotTextPrefab);
        var doubleShotPos = Camera.main.WorldToScreenPoint(worldPos);
        doubleShotPos = MyUtils.ClampPointInScreen(doubleShotPos);
        criticalObj.position = doubleShotPos;
        criticalObj.SetParent(RootCanvas.transform);
        criticalObj.localScale = CriticalShotTextPrefab.transform.localScale;
        var text = criticalObj.GetComponent<TextMeshProUGUI>();
        if (text != null)
        {
            text.text = LanguageManager.Instance.GetTextValue("Game_combo_critical");
        }

        _uiSpawnPool.Despawn(criticalObj, 2f);
    }

    public void OnGenerateCoin(Vector3 worldPos, int count, bool isScreenPos = false)
    {
        var gameModel = GameController.Instance.MyGameViewer.MyGameModel;
        var playerModel = gameModel.PlayerModel;
        // Coins are credited even when the fly prefab is missing. The prefab only controls the
        // visual.
        playerModel.EarnedCoin += count;
        var coinPos = worldPos;
        if (!isScreenPos)
        {
            coinPos = Camera.main.WorldToScreenPoint(worldPos);
        }
        coinPos = MyUtils.ClampPointInScreen(coinPos);

        if (_coinPrefab != null)
        {
            // The offset is uniform inside a 100 px circle, not on its edge as with the combo
            // text.
            CoinController.AddObject(coinPos + (Vector3)Random.insideUnitCircle * 100, CoinController.Type.Gold, count, "play_game");
        }
    }

    public void OnGenerateItem(Vector3 worldPos, int itemId, int count)
    {
        var itemPos = Camera.main.WorldToScreenPoint(worldPos);
        Logger.LogFormat("generate a generate item, id={0}, count={1}", itemId, count);
        if (_generalItemPrefab != null)
        {

            // Each unit gets its own flying object carrying 1, so count 3 spawns three objects. A
            // count of zero or less spawns nothing.
            for (int i = 0; i < count; i++)
            {
                var generateItem = CoinController.UiPrefabPool.Spawn(_generalItemPrefab, (Vector3)((Vector2)itemPos + UnityEngine.Random.insideUnitCircle * 100), Quaternion.identity) as Transform;
                generateItem.SetParent(RootCanvas.transform);
                var generateItemController = generateItem.GetComponent<GeneralItemFlyController>();
                generateItemController.AddCount = 1;
                generateItemController.AddItemId = itemId;
            }
        }
    }

    public void OnBonus(Vector3 position, int count, int score, string textString, bool isWorldPosition = true)
    {
        var doubleShotPos = position;
        if (isWorldPosition)
        {
            doubleShotPos = Camera.main.WorldToScreenPoint(position);
        }
        var doubleShotObj = _uiSpawnPool.Spawn(DoubleShotTextPrefab);
        var rectTransform = doubleShotObj.transform as RectTransform;
        if (rectTransform != null)
        {
            rectTransform.pivot = new Vector2(0.5f, 0f);
        }
        // Unlike OnCombo, the point is not clamped to the screen. It still becomes the anchor for
        // the next combos-combo text.
        doubleShotObj.position = (_lastComboPosition = doubleShotPos + (Vector3)Random.insideUnitCircle.normalized * Random.Range(20f, 30f));
        doubleShotObj.SetParent(RootCanvas.transform);
        doubleShotObj.localScale = DoubleShotTextPrefab.transform.localScale;
        var text = doubleShotObj.GetComponent<ComboViewController>();
        if (text != null)
        {
            text.Set(textString, count);
        }
        MyGameModel.PlayerModel.AddScore(score);
        _uiSpawnPool.Despawn(doubleShotObj, 2f);
    }

    public void OnAddScore(Vector3 worldPos, string textString, bool isScreenPos = false)
    {
        var posOnScreen = worldPos;
        if (!isScreenPos)
        {
            posOnScreen = Camera.main.WorldToScreenPoint(worldPos);
        }
        
        if (GainScorePrefab != null)
        {
            var prefab = _uiSpawnPool.Spawn(GainScorePrefab);
            prefab.position = posOnScreen;
            prefab.SetParent(RootCanvas.transform);
            prefab.localScale = GainScorePrefab.transform.localScale;
            var text = prefab.GetComponent<Text>();
            if (text != null)
            {
                text.text = textString;
                text.color = Color.white;
            }
            _uiSpawnPool.Despawn(prefab, 2f);
        }
    }

    private Dictionary<SpecialSkillBase.Type, List<GameObject>> _specialEffectList =
        new Dictionary<SpecialSkillBase.Type, List<GameObject>>();

    private Dictionary<SpecialSkillBase.Type, Coroutine> _specialEffectTimers =
        new Dictionary<SpecialSkillBase.Type, Coroutine>();

    public void OnSpecialEvent(SpecialSkillBase.Type skillType, float despareTime, bool isOn = true, bool needCountDown = true)
    {
        if (isOn)
        {
            if (!_specialEffectList.ContainsKey(skillType))
            {
                GameObject effectPrefab = null;
                var effecteList = new List<GameObject>();
                string promptTextString = string.Empty;
                switch (skillType)
                {
                    case SpecialSkillBase.Type.ComboAddAmmo:
                    {
                        break;
                    }
                        
                    case SpecialSkillBase.Type.OneShotKill:
                    {
                        break;
                    }
                    case SpecialSkillBase.Type.HitAddReloadSpeed:
                    {
                        effectPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/EffectPrefabs/ReloadSpeedUpPrefab"));
                        CurrentGun.AddSpecialEffect(effectPrefab);
                        effecteList.Add(effectPrefab);
                        break;
                    }
                    case SpecialSkillBase.Type.HitAddShootRate:
                    {
                        effectPrefab = Instantiate(Resources.Load<GameObject>("Prefabs/EffectPrefabs/FireSpeedUpPrefab"));
                        CurrentGun.AddSpecialEffect(effectPrefab);
                        effecteList.Add(effectPrefab);
                        break;
                    }
                }
                promptTextString = LanguageManager.Instance.GetTextValue("SpecialSkill" + (int)skillType + "_BattlePrompt");
                var promptObj = Instantiate(Resources.Load<SpecialSkillItemController>("Prefabs/UIPrefabs/Battle/SpecialSkillItem"));
                promptObj.gameObject.transform.SetParent(SpecialSkillPromptParent);
                promptObj.gameObject.transform.localScale = Vector3.one;
                promptObj.UpdateBy(promptTextString, despareTime, needCountDown);
                // The prompt is added last, so Last() on re-activation always finds the
                // SpecialSkillItemController.
                effecteList.Add(promptObj.gameObject);

                _specialEffectList.Add(skillType, effecteList);
                // A time of zero or less sets no timer. The effect then stays until it is switched
                // off or DestroyAllSpecialEvent runs.
                if (despareTime > 0f)
                {
                    _specialEffectTimers[skillType] = StartCoroutine(MyUtils.DelayTask(despareTime, () =>
                   {
                       DestroySpecialEvent(skillType);
                   }));
                }
            }
            else
            {
                // The effect is already active, so only the prompt's countdown is refreshed, with
                // empty text. The timer is restarted only when one exists and the new time is
                // positive.
                _specialEffectList[skillType].Last().GetComponent<SpecialSkillItemController>().UpdateBy(string.Empty, despareTime, needCountDown);
                Coroutine timer;
                if (despareTime > 0f && _specialEffectTimers.TryGetValue(skillType, out timer))
                {
                    StopCoroutine(timer);
                    _specialEffectTimers[skillType] = StartCoroutine(MyUtils.DelayTask(despareTime, () => DestroySpecialEvent(skillType)));
                }
            }
        }
        else
        {
            DestroySpecialEvent(skillType);
        }
    }

    public void DestroySpecialEvent(SpecialSkillBase.Type skillType)
    {
        List<GameObject> effectList = null;
        if (_specialEffectList.TryGetValue(skillType, out effectList))
        {
            if (effectList != null)
            {
                foreach (var eff in effectList)
                {
                    // Unity's overloaded == treats already destroyed objects as null, which skips
                    // effects torn down elsewhere, for example with the gun.
                    if (eff != null)
                    {
                        Destroy(eff);
                    }
                }

                _specialEffectList.Remove(skillType);
            }
        }
    }

    public void DestroyAllSpecialEvent()
    {
        foreach (var effectList in _specialEffectList.Values)
        {
            if (effectList != null)
            {
                foreach (var eff in effectList)
                {
                    if (eff != null)
                    {
                        Destroy(eff);
                    }
                }
            }
        }

        _specialEffectList.Clear();
    }

    public virtual void OnPause()
    {
        GlobalNofitier.Instance.Send(GlobalEvent.GamePauseUIEvent, GlobalEventArgs.DefaultNothing);
    }

    public void SetSpecialButton(GunController gun)
    {
        gun.SetSpecialButton(GunModeSwitchButton);
    }

    public void OnGrenadeCountChange()
    {
        GrenadeCount.transform.DOComplete();
        GrenadeCount.transform.DOPunchScale(Vector3.one*0.5f, 0.2f, 1, 1f).SetUpdate(true);
    }

    private void OnPlayerSkillChange(List<int> skillList)
    {
        if (_skillIconPrefab == null)
        {
            _skillIconPrefab = ResourceCache.Load<GameObject>("Prefabs/UIPrefabs/Battle/SkillIcon");
        }

        var childCount = SkillPanel.transform.childCount;

        if (childCount < skillList.Count)
        {
            // Instantiate appends to the end of the panel, so indices 0..Count-1 line up with
            // skillList after this.
            for (int i = 0; i < skillList.Count - childCount; i++)
            {
                var icon = Instantiate(_skillIconPrefab, SkillPanel.transform);
            }
        } else if (childCount > skillList.Count)
        {
            // Children are removed from the highest index down. Destroy takes effect at the end of
            // the frame, so the GetChild calls below still see the surviving icons at indices
            // 0..Count-1.
            for (int i = childCount -1; i >= skillList.Count; i--)
            {
                Destroy(SkillPanel.transform.GetChild(i).gameObject);
            }
        }
        
        for (int i = 0; i < skillList.Count; i++)
        {
            var skillIconViewController = SkillPanel.transform.GetChild(i).GetComponent<SkillIconViewController>();
            skillIconViewController.SetSkillId(skillList[i]);
            // A skill id can only be bound to a CD display after it has an icon here.
            // OnSpecialSkillAdd looks the icon up in this map.
            _skillId2ViewController[skillList[i]] = skillIconViewController;
        }
    }

    private Dictionary<int, SkillIconViewController> _skillId2ViewController = new Dictionary<int, SkillIconViewController>();

    private void OnSpecialSkillAdd(int skillId, SpecialSkillBase skill)
    {
        // A skill added before its icon exists gets no CD display. Unsubscribing first keeps a
        // repeated add from subscribing the handler twice.
        var viewController = _skillId2ViewController.GetOrDefault(skillId);
        if (viewController != null)
        {
            skill.ReservedObject = viewController;
            skill.OnCdChangeEvent -= OnCdChangeEvent;
            skill.OnCdChangeEvent += OnCdChangeEvent;
        }
    }

    private void OnCdChangeEvent(SpecialSkillBase.CdChangeEvent e, SpecialSkillBase skill)
    {
        // ReservedObject may hold something other than an icon controller. In that case CD changes
        // are ignored.
        var viewController = skill.ReservedObject as SkillIconViewController;
        if (viewController == null)
        {
            return;
        }

        switch (e)
        {
            case SpecialSkillBase.CdChangeEvent.StartCd:
                viewController.StartCd(skill.CD);
                break;
            case SpecialSkillBase.CdChangeEvent.EndCd:
                viewController.FinishCd();
                break;
        }
    }

    private GameObject _skillIconPrefab;
}

#pragma warning restore 108
