using System;
using System.Collections.Generic;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Utils;
using Assets.Code.Views.Battle;
using CodeStage.AntiCheat.ObscuredTypes;
using Code.Controllers;
using Code.Models;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using Code.Views.Emotion;
using Com.LuisPedroFonseca.ProCamera2D;
using SmartLocalization;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.Views.BattleMode3
{
    /// <summary>
    /// Skeet-mode battle view. The level advances wave by wave, and a failed wave ends the run
    /// through GameFinishing.
    /// </summary>
    public class GameViewMode3Controller : GameViewController
    {
        [Header("mode 3 only")]
        public AudioClip PerfectSound;
        public Vector3 GunShootPosition;
        public Vector3 CameraPosition;
        public SnipperAimViewController SnipperViewController;
        public SkeetComboController ComboController;
        public Text FinishTitleText;
        public FinishLevelPanelController FinishPanelController;
        public Transform FinishPrizePanel;

        private GameObject _finishResultPrefab;
        private float _passRate;
        private List<SimpleItemNum> _awardList;
        private bool _isPass = false;
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private HashSet<int> _snipperIdList = new HashSet<int>() { 1013, 1113, 14001, 14002};


        /// <summary>
        /// Sniper sight mode comes from the gun equipped when this view starts. Walls are built by
        /// SetWalls and then both are hidden.
        /// </summary>
        public override void Start()
        {
            SetWalls();
            MyGameModel.PlayerModel.OnScoreChangeEvent += OnPlayerScore;
            MyGameModel.PlayerModel.OnAttributeUpdate += OnAttributeChange;
            RegisterHandlers();

            _standbyGunPosition = GunPosition.transform.position;
            InitPrefab();
            _finishResultPrefab = ResourceCache.Load<GameObject>("Prefabs/UIPrefabs/Battle/FinishResultItem");
            HideBattleUI();

            MyGameModel.ResetForGameStart(false);
            LevelController.Instance.FeverModel.OnFeverStateChange += FeverModel_OnFeverStateChange;
            LevelController.Instance.FeverModel.OnFeverComboCountChange += FeverModel_OnFeverComboCountChange;
            LevelController.Instance.CurrentLevel.OnLevelFinishEvent += OnLevelFinished;
            FinishPanelController.OnResultShown += OnResultShown;
            FinishPanelController.OnResultShownFinish += OnResultShownFinish;
            _uiSpawnPool = CoinController.UiPrefabPool;
            AccelerometerManager.Instance.OnShakeEvent += OnReload;
            UiPosition.Instance.RandomGunIndicator = SwitchGunButton.gameObject;
            SnipperViewController.IsSnipper = GameController.Instance.ViewWrapper.CurrentGun.Data.Type ==
                                              GunTemplateData.GunType.Sniper;
            _originSlot = GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1;
            ShowBattleUI();
            UnregisterProgress();
            LeftWall.SetActive(false);
            RightWall.SetActive(false);
            // Object raycast with a 1.0 sphere radius holds only while this view is alive;
            // OnDestroy puts AimMethod back to RayCastOnPlane.
            GameConfig.Instance.AimMethod = GameConfig.AimMethodType.RayCastOnObject;
            GameConfig.Instance.SphereCastRadius = 1.0f;
            // The z of the inspector value is always replaced by GameSettings.CameraZPos.
            CameraPosition.z = GameSettings.CameraZPos;
        }

        public override void OnDestroy()
        {
            GameController.Instance.ViewWrapper.UnregisterViewController();
            MyGameModel.PlayerModel.OnScoreChangeEvent -= OnPlayerScore;
            MyGameModel.PlayerModel.OnAttributeUpdate -= OnAttributeChange;
            UnregisterHandlers();
            AccelerometerManager.Instance.OnShakeEvent -= OnReload;
            // CurrentLevel is unsubscribed inside this block, so it relies on the same guard as
            // FeverModel.
            if (LevelController.Instance != null && null != LevelController.Instance.FeverModel)
            {
                LevelController.Instance.FeverModel.OnFeverStateChange -= FeverModel_OnFeverStateChange;
                LevelController.Instance.FeverModel.OnFeverComboCountChange -= FeverModel_OnFeverComboCountChange;
                LevelController.Instance.CurrentLevel.OnLevelFinishEvent -= OnLevelFinished;
            }
            GameConfig.Instance.AimMethod = GameConfig.AimMethodType.RayCastOnPlane;
            FinishPanelController.OnResultShown -= OnResultShown;
            FinishPanelController.OnResultShownFinish -= OnResultShownFinish;
        }


        public override void GameRestart(bool isReborn = false)
        {
            ShowBattleUI();
            StopTimeScale();
            // Shows the stored skeet record, which only changes in GameFinishing.
            TopScoreText.text = LanguageManager.Instance.GetTextValue("Game_best") + " " +
                                GameSettings.Instance.PlayerSaveData.MyRecordData.HighestSkeetScore;
            ScoreText.text = "0";
            MyGameModel.ResetForGameStart(isReborn);

            // Clips are refilled before OnGunsUpdate so the UI reads the refilled state.
            CurrentGun.ResetGunClips();
            OnGunsUpdate();
            MoveToGameStartPosition();
            DestroyAllSpecialEvent();
        }

        public override void OnPause()
        {
            SnipperViewController.CloseSniperSight();
            base.OnPause();
        }

        protected override void MoveToGameEndPosition()
        {
            base.MoveToGameEndPosition();
            ItemGenerator.Instance.ItemGenerateZ = 0;
        }

        protected override void MoveToGameStartPosition()
        {
            GameConfig.Instance.AutoAimAngle = false;
            GameConfig.Instance.AutoAimInDistance = false;
            // SetUpdate(true) lets these tweens run regardless of time scale.
            GunPosition.transform.DOMove(GunShootPosition, 1.0f).SetUpdate(true);
            ProCamera2DShake.Instance.StopShaking();
            MyCamera.transform.DORotate(new Vector3(-6, 0, 0), 1.0f, RotateMode.Fast).OnComplete(() =>
            {
                ProCamera2DShake.Instance.ResetOriginRotation();
                ItemGenerator.Instance.ReCaliberateByCamera();
            });
            // Once the smooth move ends, the camera is snapped to the exact position. The item
            // generator is recalibrated before GameReadyEvent and again after the snap, and the
            // walls are rebuilt from the final camera.
            ProCamera2D.Instance.MoveCameraSmoothlyToPosition(CameraPosition, 1.0f, () =>
            {
                ItemGenerator.Instance.ReCaliberateByCamera();
                GlobalNofitier.Instance.Send(GlobalEvent.GameReadyEvent, GlobalEventArgs.DefaultNothing);
                ProCamera2D.Instance.transform.localPosition = CameraPosition;
                ProCamera2D.Instance.MoveCameraInstantlyToPosition(CameraPosition);
                ItemGenerator.Instance.ReCaliberateByCamera();
                SetWalls();

            });
            MyCamera.orthographic = false;
        }


        public override void OnPlayerScore(PlayerModel player, int score)
        {
            ScoreText.text = string.Format("{0}", score);
            // Finishing the running tween first stops rapid score changes from stacking scale
            // punches.
            ScoreText.transform.DOComplete();

            var topScore = GameSettings.Instance.PlayerSaveData.MyRecordData.HighestSkeetScore;
            // The saved record is not raised during play, so every score above it replays this
            // effect.
            if (topScore < score)
            {
                TopScoreText.transform.DOComplete();
                TopScoreText.color = _highscoreColor;
                TopScoreText.text = LanguageManager.Instance.GetTextValue("Title_newsore");
                TopScoreText.transform.DOScale(Vector3.one * 1.05f, 0.1f).SetEase(Ease.OutSine).SetUpdate(true).OnComplete(() => { TopScoreText.transform.DOScale(Vector3.one*0.8f, 0.2f).SetEase(Ease.InSine).SetUpdate(true); });
            }
            ScoreText.transform.DOPunchScale(Vector3.one * 0.5f, 0.2f, 1, 1f).SetUpdate(true);
        }

        public override void GameFinishing()
        {
            SnipperViewController.CloseSniperSight();
            GlobalNofitier.Instance.Send(GlobalEvent.GameFinishingEvent, GlobalEventArgs.DefaultNothing);
            var score = MyGameModel.PlayerModel.Score;
            var context = new BattleUIContext();
            context.CurrentScore = score;
            context.IsHighScore = false;
            var noAd = GameSettings.Instance.PlayerSaveData.MyStoreData.NoAds;
            var rebornStatus = GameController.Instance.CheckRebornStatus();
            // && binds tighter than ||. Reborn needs a score above 56, a false CheckRebornStatus,
            // and one of these: a loaded reward ad, coin reborns left without NoAds, or free
            // reborns left with NoAds.
            if (score > 56 && !rebornStatus
                           && (AdsManager.Instance.IsRewardLoaded(AdsManager.RebornId, true) ||
                               !noAd &&
                               GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CoinRebornLeftCount > 0 ||
                               noAd &&
                               GameSettings.Instance.PlayerSaveData.MyRefreshDateData.FreeRebornLeftCount > 0))
            {
                context.Type = BattleUIType.RebornType;
            }
            else
            {
                context.Type = BattleUIType.TipsType;
                if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestSkeetScore < score)
                {
                    context.Type = BattleUIType.NewScoreType;
                }
            }
            // Compared before the record is overwritten below, so IsHighScore still reflects this
            // run even when the reborn screen is chosen.
            if (GameSettings.Instance.PlayerSaveData.MyRecordData.HighestSkeetScore < score)
            {
                context.IsHighScore = true;
                GameSettings.Instance.PlayerSaveData.MyRecordData.HighestSkeetScore = score;
                GameSettings.ScheduleSave();
            }
            WindowManager.Instance.OpenWindow("BattleUI", null, null, context, LoadSceneMode.Additive);
        }

        private void OnLevelFinished()
        {
            _isPass = true;
            var level = LevelController.Instance.CurrentLevel as SkeetLevelModel;

            var hitCount = level.HitCount;
            var dropCount = level.DropCount;
            // Example: 18 hits, 2 drops → 0.9. With no hits and no drops the float division is 0/0
            // and yields NaN, not an exception.
            _passRate = (float)(hitCount) / (hitCount + dropCount);
            _awardList = null;
            if (Mathf.Approximately(_passRate, 1.0f))
            {
                GlobalNofitier.Instance.Send(GlobalEvent.DailySkeetPerfectEvent, new GlobalEventArgs()
                {
                    Arg0 = (int)GameController.Instance.LevelType
                });
                GlobalNofitier.Instance.Send(GlobalEvent.SpecialAchieveEvent, new GlobalEventArgs()
                {
                    Arg0 = (int)Assets.Code.Models.Task.SpecialTaskConditionType.Perfect
                });
                FinishTitleText.text = LanguageManager.Instance.GetTextValue("FinishTitle_Perfect");
                // This references the wave's PerfectAward list directly.
                _awardList = level.CurrentWaveData.PerfectAward;
                SoundManager.Instance.PlaySingleSfxOneShot(PerfectSound);
            }
            else if (Mathf.CeilToInt(_passRate * (level.CurrentWaveData.ItemCount)) >= level.CurrentWaveData.PassHitCount)
            {
                FinishTitleText.text = LanguageManager.Instance.GetTextValue("FinishTitle_StageSucceed");
                _awardList = new List<SimpleItemNum>();
                for (int i = 0; i < level.CurrentWaveData.StageClearAward.Count; i++)
                {
                    var simpleItemNum = level.CurrentWaveData.StageClearAward[i].Clone();
                    // Example: 15 × 0.9 = 13.5 → 14. The scaled value goes on the Clone() result,
                    // not on the StageClearAward entry.
                    simpleItemNum.Num = Mathf.CeilToInt(_passRate*simpleItemNum.Num);
                    _awardList.Add(simpleItemNum);
                }
            }
            else
            {
                _isPass = false;
                FinishTitleText.text = LanguageManager.Instance.GetTextValue("FinishTitle_StageFailed");
            }

            var childCount = FinishPrizePanel.childCount;
            Logger.LogFormat("Destroy count, {0}, hit rate={1}", childCount, _passRate);
            // Destroy is deferred to the end of the frame. DetachChildren then empties the panel
            // at once, so the childCount check below counts only the new items.
            for (var i = childCount - 1; i >= 0; i--)
            {
                Destroy(FinishPrizePanel.GetChild(i).gameObject);
            }
            FinishPrizePanel.DetachChildren();
            if (_awardList != null)
            {
                for (int i = 0; i < _awardList.Count; i++)
                {
                    var obj = Instantiate(_finishResultPrefab, Vector3.zero, Quaternion.identity);
                    obj.transform.SetParent(FinishPrizePanel);
                    var numberLabel = obj.GetComponentInChildren<NumberLabelController>(true);
                    numberLabel.UpdateBy(_awardList[i].Num, _awardList[i].ItemId);
                }
            }
            // The prize panel shows only when at least one award was added.
            if (FinishPrizePanel.childCount > 0)
            {
                FinishPrizePanel.gameObject.SetActive(true);
            }
            else
            {
                FinishPrizePanel.gameObject.SetActive(false);
            }
            FinishPanelController.StartPlay();
            EmotionController.Instance.Play(_isPass ? EmotionController.EmotionType.Great : EmotionController.EmotionType.Bad, 3.0f, true);
        }

        /// <summary>
        /// Awards are paid when the result shows. Only Score and Gold ids are handled; other ids
        /// are skipped.
        /// </summary>
        public void OnResultShown()
        {
            SnipperViewController.CloseSniperSight();
            if (_awardList != null)
            {
                for (int i = 0; i < _awardList.Count; i++)
                {
                    var prizeItem = _awardList[i];
                    switch (prizeItem.ItemId)
                    {
                        case (int)ItemId.Score:
                            GameController.Instance.MyGameViewer.MyGameModel.PlayerModel.AddScore(prizeItem.Num);
                            break;
                        case (int)ItemId.Gold:
                            // Coins spawn from the screen centre, with the halves computed by
                            // integer division.
                            OnGenerateCoin(new Vector3(Screen.width / 2, Screen.height / 2), prizeItem.Num, true);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// A pass resets the combo and moves to the next level, then opens skill selection once if
        /// a skill pack is pending. A fail ends the run.
        /// </summary>
        public void OnResultShownFinish()
        {
            if (_isPass)
            {
                ComboController.Reset();
                LevelController.Instance.CurrentLevel.GoNextLevel();
                var model = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel;
                if (model.HasSkillPack)
                {
                    WindowManager.Instance.OpenWindow("SkillSelectUI", null, null, new Vector3(Screen.width / 2, Screen.height / 2), LoadSceneMode.Additive);
                    model.HasSkillPack = false;
                    GlobalNofitier.Instance.Send(GlobalEvent.GameSkillPackEvent, new GlobalEventArgs
                    {
                        Arg0 = 0
                    });
                }
            }
            else
            {
                GameFinishing();
            }
        }
    }
}
