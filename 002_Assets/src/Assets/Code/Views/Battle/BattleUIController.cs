/*
 * Runs the battle overlay window, which shows one of four screens: pause, the reborn offer, the
 * game-over screen with tips, or the game-over screen with a new high score. The window system
 * passes in a BattleUIContext through OnWindowInit, and Start then picks the screen from it. The
 * reborn offer runs a countdown coroutine that the reborn buttons, the back button or ad callbacks
 * can stop. Ad reward callbacks only set flags and queue work in an AsyncActionManager, which
 * Update drains. The game-over path submits the score, poses the gun for a screenshot and then
 * opens the matching result canvas.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Conditions;
using Assets.Code.Core;
using Assets.Code.Core.Window;
using Assets.Code.Gun;
using Assets.Code.Utils;
using Assets.Code.Views.FloatingWindow;
using Code.Settings;
using PlayerData = Code.Settings.PlayerData;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Umeng;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace Assets.Code.Views.Battle
{
    public class BattleUIController : MonoBehaviour
    {
        public Camera ThisCamera;
        public Text VideoCountDownText;
        public Text TipText;
        public Canvas BattlePauseCanvas;
        public Canvas BattleEndWithVideoCanvas;
        public Canvas BattleEndWithTipsCanvas;
        public Canvas BattleEndWithNewScoreCanvas;
        public Canvas BattleResumeCanvas;
        public Canvas BattleGameOverCanvas;
        public List<Text> TotalScoreTextList = new List<Text>();
        public List<Text> TitleList = new List<Text>();
        public List<Text> ModeList = new List<Text>();
        public List<Text> DefeatedTextList = new List<Text>();
        public ShareCanvasController ShareCanvasController;
        
        public GameObject NoGoldImageObject;
        public GameObject GoldImageObject;
        public List<GameObject> ExtraCoinButtons = new List<GameObject>();

        public ScreenShotCreator ScreenShot;
        public RawImage HightRawImage;
        public RawImage TipRawImage;
        public Button RebornWithCoinButton;
        public Button RebornWithAdsButton;
        public Button RebornWithFreeButton;
        public Text RebornFreeText;
        /// <summary>
        /// Default gold price of a coin reborn. Start shows this value on RebornCost, and
        /// SpendCoinForReborn charges it.
        /// </summary>
        public int RebornCoinCount = 100;
        public int ShareGainCoinCount = 100;
        /// <summary>
        /// Number of seconds shown by the reborn countdown before the game-over screen takes over.
        /// </summary>
        public int RebornCountDown = 6;
        public int Pause2ResumeCountDown = 3;
        public Animator RebornCanvasAnimator;
        public NumberLabelController RebornCost;
        public NumberLabelController ShareCost;
        public Button ShareButton;
        public Button NoGoldShareButton;
        public Text BattleOverHint;
        public Animator BattleOverAnimator;
        
        /// <summary>
        /// The extra-coin button the player last pressed. CheckExtraCoin hides it once the bonus
        /// has been handled.
        /// </summary>
        private GameObject _extraCoinButton;
        public RewardVideoState MyExtraVideoState;

        public GameObject PauseCountDownPrefab; 
        /// <summary>
        /// Set only by OnWindowInit. Start, UpdateScore, OnGameOver and the share texts read it, so
        /// the window must be initialised before Start runs.
        /// </summary>
        private BattleUIContext _context;
        /// <summary>
        /// Holds actions queued by ad callbacks. They run later, from this component's Update.
        /// </summary>
        private AsyncActionManager _asyncActionManager = new AsyncActionManager();
        

        private int _countdown;
        private int _pause2resume;
        private bool _needExtraCoin;

        private bool _removeAds;
        /// <summary>
        /// True while the reborn countdown runs. OnBack uses it to choose between cancelling the
        /// reborn and going home.
        /// </summary>
        private bool _isRebornCounting;
        /// <summary>
        /// Set when a reborn ad reports AdRewarded. Together with _rebornPlayingFlag, it decides
        /// whether closing the ad revives the player or ends the game.
        /// </summary>
        private bool _rebornWatched;
        /// <summary>
        /// Set when an extra-coin ad reports AdRewarded, or set directly when ads are removed.
        /// CheckExtraCoin grants gold only when it is true.
        /// </summary>
        private bool _watched;
        /// <summary>
        /// One-shot gate for CheckExtraCoin. The method clears it at once, so a queued duplicate
        /// call does nothing.
        /// </summary>
        private bool _needAddExtra;
        private bool _extraPlayingFlag;
        private bool _rebornPlayingFlag;

        /// <summary>
        /// Subscribes in Awake so the window context arrives before Start reads it. OnDestroy
        /// removes both subscriptions.
        /// </summary>
        private void Awake()
        {
            var context = GetComponent<WindowContextInitializer>();
            context.OnWindowInit += OnWindowInit;

            AdsManager.Instance.OnRewardChanged += OnRewardVideoChanged;

            // The no-ads purchase is read once here. Every later branch uses this cached value.
            _removeAds = GameSettings.Instance.PlayerSaveData.MyStoreData.NoAds;
            // The localized template gets the remaining free-reborn count inserted through
            // string.Format.
            RebornFreeText.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("GameFreeReborn"), GameSettings.Instance.PlayerSaveData.MyRefreshDateData.FreeRebornLeftCount);
        }

        private void Start()
        {
            // Without a context, no canvas is changed and only the log line below runs.
            if (_context != null)
            {
                HideAllCanvas();
                switch (_context.Type)
                {
                    case BattleUIType.PauseType:
                        BattlePauseCanvas.gameObject.SetActive(true);
                        break;
                    case BattleUIType.RebornType:
                        // Started by name so that StopCoroutine("OnVideoCountDown") in the reborn
                        // handlers can stop it. Unity can stop a coroutine by its string name only
                        // when it was started that way.
                        _countdown = RebornCountDown;
                        StartCoroutine("OnVideoCountDown");
                        BattleEndWithVideoCanvas.gameObject.SetActive(true);
                        RebornCanvasAnimator.ResetTrigger("Start");
                        RebornCanvasAnimator.ResetTrigger("End");
                        RebornCanvasAnimator.SetTrigger("Start");
                        RebornCost.UpdateBy(RebornCoinCount);

                        // Coin reborn is offered only while the daily count is above zero.
                        if (GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CoinRebornLeftCount <= 0)
                        {
                            RebornWithCoinButton.gameObject.SetActive(false);
                        }

                        // Players without ads get a free reborn instead of the ad reborn, as long
                        // as free reborns remain. Players with ads never see the free button, and
                        // they see the ad button only when the reborn ad is loaded.
                        if (_removeAds)
                        {
                            RebornWithAdsButton.gameObject.SetActive(false);

                            if (GameSettings.Instance.PlayerSaveData.MyRefreshDateData.FreeRebornLeftCount <= 0)
                            {
                                RebornWithFreeButton.gameObject.SetActive(false);
                            }
                        }
                        else
                        {
                            RebornWithFreeButton.gameObject.SetActive(false);
                            if (!AdsManager.Instance.IsRewardLoaded(AdsManager.RebornId))
                            {
                                RebornWithAdsButton.gameObject.SetActive(false);
                            }
                        }
                        
                        break;
                    case BattleUIType.TipsType:
                    case BattleUIType.NewScoreType:
                        // Both game-over types go straight to ShowGameOver with needCheckVideo
                        // true. The reborn path instead calls it with false through OnGameOver.
                        ShowGameOver(_context.Type, true);
                        break;
                }
            }

            Logger.LogFormat("last win coin={0}", GameController.Instance.MyGameViewer.MyGameModel.PlayerModel.EarnedCoin);
        }

        /// <summary>
        /// Plays the game-over banner and hides it 0.1 s later, then builds the tips or new-score
        /// screen. With ads removed, the extra-coin bonus is granted at once through the same
        /// CheckExtraCoin path an ad would use.
        /// </summary>
        private void ShowGameOver(BattleUIType type, bool needCheckVideo)
        {
            // The key is built from the level type's number plus one. For example, a level type
            // with value 0 reads the text "Gameover_mode1".
            BattleOverHint.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Gameover_mode" + ((int)GameController.Instance.LevelType + 1));
            BattleGameOverCanvas.gameObject.SetActive(true);
            BattleOverAnimator.SetTrigger("Begin");

            StartCoroutine(MyUtils.DelayTask(0.1f, () =>
            {
                BattleGameOverCanvas.gameObject.SetActive(false);

                if (needCheckVideo)
                {
                    CheckVideoStatus();
                }

                if (type == BattleUIType.TipsType)
                {
                    ShowTipsUI();   
                }
                else
                {
                    ShowNewScoreUI();
                }

                // Setting _watched as well as _needAddExtra makes CheckExtraCoin pay out without
                // any ad having been seen.
                if (_removeAds)
                {
                    _needAddExtra = true;
                    _watched = true;
                    _asyncActionManager.RegisterAction(() =>
                    {
                        CheckExtraCoin();
                    });
                }
            }, true));

            // Runs right away, not inside the delayed task, so it finishes before the result
            // screen appears.
            GameSettings.Instance.PlayerSaveData.ProductData.CheckUnlockContidion();
        }

      

        private void ShowTipsUI()
        {   
            // Calls AdsManager.ShowSheet before the score is submitted and the screenshot starts.
            CheckAdsSheet();
            UpdateScore();
            ScreenShot.Image = TipRawImage;
            TakePic(ScreenShot, false);

            // UnityEngine.Random.Range with integers excludes the upper bound, so this picks one
            // of the keys Tips_1 to Tips_5.
            int tipIndex = Random.Range(1, 6);

            MyUtils.UpdateText(TipText, SmartLocalization.LanguageManager.Instance.GetTextValue("Tips_" + tipIndex));
        }

        private void ShowNewScoreUI()
        {
            CheckAdsSheet();
            UpdateScore();
            ScreenShot.Image = HightRawImage;
            TakePic(ScreenShot, true);
            ShareCost.UpdateBy(ShareGainCoinCount);
        }


        /// <summary>
        /// Adds the run's score to the accumulated total only for classic and time levels. It
        /// submits the score to the leaderboard for every level type.
        /// </summary>
        private void UpdateScore()
        {
            {
                if (GameController.Instance.LevelType == PlayLevelType.ClassicLevel || GameController.Instance.LevelType == PlayLevelType.TimeLevel)
                {
                    GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore += _context.CurrentScore;
                }
                // The cast maps the play level type to a leaderboard type by its underlying
                // number, so the two enums must keep matching values.
                Core.LeaderBoardManager.LeaderBoardManager.Instance.SubmitScore((Core.LeaderBoardManager.LeaderBoardType)GameController.Instance.LevelType, _context.CurrentScore);
            }
        }

        /// <summary>
        /// Poses the current gun firing in front of the camera, fills every score, title, mode and
        /// rank label, and takes the screenshot. When the picture is done, the gun goes back to
        /// standby and the tips or new-score canvas is shown.
        /// </summary>
        private void TakePic(ScreenShotCreator screenShot, bool isNew)
        {
            GameObject gunPosition = GameController.Instance.MyGameViewer.GunPosition;
            // Kills running tweens on the gun holder first, so a tween cannot move it away from
            // the forced z of 2.5 during the capture.
            gunPosition.transform.DOKill();
            var posV3 = gunPosition.transform.position;
            gunPosition.transform.position = new Vector3(posV3.x, posV3.y, 2.5f);

            var controller = GameController.Instance.MyGameViewer.CurrentGun;
            controller.SetParam(false, true, true);
            // Aims about 20 degrees up and 20 degrees to the side. Each angle gets an integer
            // jitter from -5 to 4 degrees, and the target sits 2 units ahead of the gun.
            var target = controller.transform.position + Quaternion.Euler(-20 + Random.Range(-5, 5), 20 + Random.Range(-5, 5), 0) * Vector3.forward * 2f;
            controller.SetLookAtPosition(target);
            controller.StartFire(Vector3.zero, null);

            screenShot.gameObject.SetActive(true);

            screenShot.Mode.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Game_mode" + ((int)GameController.Instance.LevelType + 1));

            foreach (Text item in ModeList)
            {
                item.text = screenShot.Mode.text;
            }

            if (!isNew)
            {
                if (GameController.Instance.LevelType == PlayLevelType.ClassicLevel)
                {
                    // The best score shown depends on the mode: classic uses HighestScore, time
                    // uses HighestTimeScore, and any other mode uses HighestSkeetScore.
                    screenShot.Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Game_best") + " " + GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore.ToString();
                }
                else if (GameController.Instance.LevelType == PlayLevelType.TimeLevel)
                {
                    screenShot.Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Game_best") + " " +
                        GameSettings.Instance.PlayerSaveData.MyRecordData.HighestTimeScore.ToString();
                }
                else
                {
                    screenShot.Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Game_best") + " " +
                        GameSettings.Instance.PlayerSaveData.MyRecordData.HighestSkeetScore.ToString();
                }
            }
            else
            {
                screenShot.Title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("BU_scoretitle");
            }



            
            foreach (Text item in TitleList)
            {
                item.text = screenShot.Title.text;
            }
            
            
            var curScore = GameController.Instance.MyGameViewer.MyGameModel.PlayerModel.Score;
            screenShot.TotalScore.text = curScore.ToString();

            foreach (Text item in TotalScoreTextList)
            {
                item.text = screenShot.TotalScore.text;
            }



            // Turns the score into the rank number from the config for this level type. That
            // number is put into every defeated-prompt label.
            var rank = (int)GameConfig.Instance.ScoreToRankConfig.GetScoreRange(curScore, GameController.Instance.LevelType);
            
            foreach (Text item in DefeatedTextList)
            {
                item.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Game_defeatprompt"), rank);
            }

            // The canvas comes up only after the capture finishes, so the posed gun appears in the
            // picture but not behind the result screen.
            StartCoroutine(screenShot.TakePicture(false, () =>
            {
                gunPosition.transform.position = GameController.Instance.MyGameViewer.StandbyGunPosition;
                ResetGunState();
                if (isNew)
                {
                    BattleEndWithNewScoreCanvas.gameObject.SetActive(true);
                }
                else
                {
                    BattleEndWithTipsCanvas.gameObject.SetActive(true);
                }
            }));
        }

        /// <summary>
        /// Stops firing and puts the gun back to normal parameters. It runs after every screenshot
        /// and again in OnDestroy.
        /// </summary>
        private void ResetGunState()
        {
            var controller = GameController.Instance.ViewWrapper.CurrentGun;
            controller.EndFire();
            controller.SetParam(true, false, false);
        }

        /// <summary>
        /// The back button is hooked only while this object is enabled, and OnDisable removes it.
        /// </summary>
        private void OnEnable()
        {
            GameController.Instance.RegisterBackButton(OnBack);
        }

        private void OnDisable()
        {
            GameController.Instance.UnRegisterBackButton(OnBack);
        }

        private void HideAllCanvas()
        {
            BattlePauseCanvas.gameObject.SetActive(false);
            BattleEndWithVideoCanvas.gameObject.SetActive(false);
            BattleEndWithTipsCanvas.gameObject.SetActive(false);
            BattleEndWithNewScoreCanvas.gameObject.SetActive(false);
            BattleResumeCanvas.gameObject.SetActive(false);
            BattleGameOverCanvas.gameObject.SetActive(false);
            ShareCanvasController.gameObject.SetActive(false);
        }


        private void OnDestroy()
        {
            // Resets the gun even if the window closes before the screenshot callback runs.
            ResetGunState();

            var context = GetComponent<WindowContextInitializer>();
            context.OnWindowInit -= OnWindowInit;

            AdsManager.Instance.OnRewardChanged -= OnRewardVideoChanged;
        }

        private void OnWindowInit(object obj)
        {
            // With "as", any other argument type leaves _context null.
            _context = obj as BattleUIContext;
        }

        /// <summary>
        /// With a countdown of 6, the text shows 6, 5, 4, 3, 2 and 1, one second apart. When the
        /// value reaches 0, the End trigger fires, one more second passes, and then the game-over
        /// screen opens. Stopping the coroutine early skips OnGameOver.
        /// </summary>
        private IEnumerator OnVideoCountDown()
        {
            _isRebornCounting = true;
            while (_countdown > 0)
            {
                VideoCountDownText.text = _countdown.ToString();
                _countdown--;

                if (_countdown == 0)
                {
                    RebornCanvasAnimator.ResetTrigger("Start");
                    RebornCanvasAnimator.ResetTrigger("End");
                    RebornCanvasAnimator.SetTrigger("End");
                }

                // WaitForSecondsRealtime ignores Time.timeScale, so the countdown keeps ticking
                // even while the game is paused.
                yield return new WaitForSecondsRealtime(1.0f);
            }

            if (_countdown <= 0)
            {
                OnGameOver();
            }
        }

        /// <summary>
        /// Leaves the reborn offer and shows the new-score or tips result, based on the context.
        /// needCheckVideo is false on this path.
        /// </summary>
        private void OnGameOver()
        {
            _isRebornCounting = false;
            BattleEndWithVideoCanvas.gameObject.SetActive(false);

            if (_context.IsHighScore)
            {
                ShowGameOver(BattleUIType.NewScoreType, false);
            }
            else
            {
                ShowGameOver(BattleUIType.TipsType, false);
            }
        }

        /// <summary>
        /// Callbacks from the ad system only record state or queue work. Game changes run later
        /// from Update.
        /// </summary>
        private void OnRewardVideoChanged(RewardVideoState state, RewardSourceType sourceType)
        {
            if (sourceType == RewardSourceType.RebornReward)
            {
                if (state == RewardVideoState.AdRewarded)
                {
                    _rebornWatched = true;
                }
                else if (state == RewardVideoState.AdStartPlaying)
                {
                    _rebornPlayingFlag = true;
                }
                else if (state == RewardVideoState.AdClosed)
                {
                    // Revives the player only if the ad both started and reported a reward. Any
                    // other close, such as a skipped ad, ends the game.
                    if (_rebornPlayingFlag && _rebornWatched)
                    {
                        _rebornPlayingFlag = false;
                        _rebornWatched = false;
                        _asyncActionManager.RegisterAction(() =>
                        {
                            OnReborn();
                        });
                    }
                    else
                    {
                        _asyncActionManager.RegisterAction(() =>
                        {
                            OnGameOver();
                        });
                    }
                }
            }
            else if (sourceType == RewardSourceType.ExtraReward)
            {
                Logger.LogFormat("Reward video watched{0}, needExtraCoin{1}, state{2}", _watched, _needExtraCoin, state);
                if (state == RewardVideoState.AdRewarded)
                {
                    _watched = true;
                }
                else if (state == RewardVideoState.AdStartPlaying)
                {
                    _extraPlayingFlag = true;
                }
                else if (state == RewardVideoState.AdClosed)
                {
                    // Queues the bonus only if an ad played after the player pressed an extra-coin
                    // button. CheckExtraCoin then pays out only if a reward was also reported.
                    if (_extraPlayingFlag && _needExtraCoin)
                    {
                        _extraPlayingFlag = false;
                        _needExtraCoin = false;
                        _needAddExtra = true;

                        _asyncActionManager.RegisterAction(() =>
                        {
                            CheckExtraCoin();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless _needAddExtra is set. Once set, it hides every extra-coin button
        /// whether or not the gold was granted.
        /// </summary>
        private void CheckExtraCoin()
        {
            if (_needAddExtra)
            {
                _needAddExtra = false;
                if (_watched)
                {
                    // Coins fly out from the screen centre. Integer division is used, so a width
                    // of 1081 gives 540.
                    Vector3 startPos = new Vector3(Screen.width / 2, Screen.height / 2);
                    // Grants the amount from GameController.GetExtraEarnedCoin, tagged with the
                    // source "ads".
                    CoinController.AddObject(startPos, CoinController.Type.Gold, (int)GameController.Instance.GetExtraEarnedCoin(), "ads", true);
                }

                if (_extraCoinButton != null)
                {
                    _extraCoinButton.SetActive(false);
                }

                foreach (var item in ExtraCoinButtons)
                {
                    item.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Runs actions queued by ad callbacks and by ShowGameOver, once per frame.
        /// </summary>
        private void Update()
        {
            _asyncActionManager.ExecuteAsyncAction();
        }

        #region Button Click Event

        public void OnBack()
        {
            // During the reborn countdown, back means declining the reborn. At any other time it
            // leaves the battle.
            if (_isRebornCounting)
            {
                OnCancelReborn();
            }
            else
            {

                OnHome();
            }
        }

        public void OnHome()
        {
            GlobalNofitier.Instance.Send(GlobalEvent.GameFinishEvent, GlobalEventArgs.DefaultNothing);
            WindowManager.Instance.CloseWindow("BattleUI");
        }

        private void OnWeaponBack()
        {
             // Same as OnHome, except that Arg0 = 1 in the finish event tells listeners the player
             // chose the weapon screen.
             GlobalNofitier.Instance.Send(GlobalEvent.GameFinishEvent, new GlobalEventArgs{Arg0 = 1});
            WindowManager.Instance.CloseWindow("BattleUI");
        }

        /// <summary>
        /// Goes back to play after a pause or a reborn. It turns off this window's camera and
        /// spawns the resume countdown prefab, which is told to close "BattleUI".
        /// </summary>
        public void OnResume()
        {
            HideAllCanvas();
            if (GameController.Instance.MyGameViewer != null)
            {
                GameController.Instance.MyGameViewer.ShowBattleUI();
            }

            ThisCamera.enabled = false;

            BattleResumeCanvas.gameObject.SetActive(true);
            _pause2resume = Pause2ResumeCountDown;
            var go = Instantiate(PauseCountDownPrefab);
            var controller = go.GetComponent<ResumeCountDown>();
            controller.CloseWindowName = "BattleUI";
        }

        public void OnShare()
        {
            // Gold is added only inside the share-canvas callback. The button is hidden there, so
            // each result screen grants the share reward once.
            ShareCanvasController.UpdateBy(GoldImageObject, GoldImageObject.transform.localPosition,
                ShareGainCoinCount, GoldImageObject.transform.parent, () =>
                {
                    WindowManager.Instance.OpenWindow("Waiting",null,null,null,LoadSceneMode.Additive);
                    Umeng.Analytics.Event("clk_share","BattleUI");
                    ShareButton.gameObject.SetActive(false);
                    GameSettings.Instance.PlayerSaveData.Inventory.Add(PlayerData.ItemId.Gold,ShareGainCoinCount, "share");
                    string text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Share_Content_Highscore"), _context.CurrentScore, GameSettings.ShortUrl);
                    StartCoroutine(NativeShare.Instance.ShareScreenshotWithImage("New record", text, (Texture2D) ScreenShot.Image.texture));
                });
        }

        public void OnShareNoGold()
        {
            // Same flow as OnShare, but with zero gold and no inventory change.
            ShareCanvasController.UpdateBy(NoGoldImageObject, NoGoldImageObject.transform.localPosition,
                0, NoGoldImageObject.transform.parent, () =>
                {
                     WindowManager.Instance.OpenWindow("Waiting",null,null,null,LoadSceneMode.Additive);
                    Umeng.Analytics.Event("clk_share","BattleUI");
                    NoGoldShareButton.gameObject.SetActive(false);

                    string text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Share_Content_Highscore"), _context.CurrentScore, GameSettings.ShortUrl);
                    StartCoroutine(NativeShare.Instance.ShareScreenshotWithImage("New record", text, (Texture2D)ScreenShot.Image.texture));
                });
        }

        /// <summary>
        /// Sets the static request before CheckVideoStatus, which then plays the reborn ad. The
        /// countdown stops so the offer does not time out while the ad runs.
        /// </summary>
        public void OnWatchVideo()
        {
            Umeng.Analytics.Event("clk_Ads","Reborn");
            _needPlayVideo = true;
            _isRebornCounting = false;
            StopCoroutine("OnVideoCountDown");
            CheckVideoStatus();
        }

        public void SpendCoinForReborn()
        {
            // If the gold cannot be spent, nothing changes and the countdown keeps running.
            if (GameSettings.Instance.PlayerSaveData.Inventory.Spend(PlayerData.ItemId.Gold,RebornCoinCount, "relive"))
            {
                GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CoinRebornLeftCount--;
                GameSettings.ScheduleSave();

                _isRebornCounting = false;
                StopCoroutine("OnVideoCountDown");
                OnReborn();
            }
        }

        public void OnRestart()
        {
            ScreenShot.gameObject.SetActive(false);
            // The order matters: the current game is interrupted, resumed and then started fresh
            // before the window closes.
            GlobalNofitier.Instance.Send(GlobalEvent.InterruptGameEvent, GlobalEventArgs.DefaultNothing);
            GlobalNofitier.Instance.Send(GlobalEvent.GameResumeEvent, GlobalEventArgs.DefaultNothing);
            GlobalNofitier.Instance.Send(GlobalEvent.GameStartEvent, GlobalEventArgs.DefaultNothing);
            WindowManager.Instance.CloseWindow("BattleUI");
        }

        /// <summary>
        /// Ends the reborn animation, marks the player as revived, and sends reborn and then pause.
        /// OnResume then runs the countdown back into play.
        /// </summary>
        public void OnReborn()
        {
            RebornCanvasAnimator.ResetTrigger("Start");
            RebornCanvasAnimator.ResetTrigger("End");
            RebornCanvasAnimator.SetTrigger("End");

            GameController.Instance.SetRebornStatus();
            GlobalNofitier.Instance.Send(GlobalEvent.GameRebornEvent, GlobalEventArgs.DefaultNothing);
            GlobalNofitier.Instance.Send(GlobalEvent.GamePauseEvent, GlobalEventArgs.DefaultNothing);
            OnResume();
        }

        public void OnFreeReborn()
        {
            // Start hides this button when no free reborns are left, so the count is not expected
            // to go below zero from here.
            GameSettings.Instance.PlayerSaveData.MyRefreshDateData.FreeRebornLeftCount--;
            GameSettings.ScheduleSave();

            _isRebornCounting = false;
            StopCoroutine("OnVideoCountDown");
            OnReborn();
        }
        

        public void OnExtraButton(GameObject go)
        {
            // Recorded even when ads are removed, so CheckExtraCoin can hide the pressed button
            // later.
            _needExtraCoin = true;
            _extraCoinButton = go;

            // With ads removed, ShowGameOver has already queued the bonus, so no ad is shown.
            if (_removeAds)
            {
                return;
            }

            if (_extraCoinButton == null)
            {
                Logger.Log("Extra button is null");
            }
            
            if (AdsManager.Instance.IsRewardLoaded(AdsManager.DoubleCoinId))
            {
                AdsManager.Instance.ShowReward(AdsManager.DoubleCoinId, RewardSourceType.ExtraReward);
                Umeng.Analytics.Event("clk_Ads", "AdsExtra");
            }
            else
            {
                // If the double-coin ad is not loaded, the player sees a loading prompt and
                // _needExtraCoin stays set for a later press.
                FloatingWindowController.SimpleFloatPrompt(SmartLocalization.LanguageManager.Instance.GetTextValue("Ads_isloading"), FloatingWindowType.Green, 0);
            }
        }

        public void OnCancelReborn()
        {
            // Stops the countdown first so its own OnGameOver call cannot also run.
            StopCoroutine("OnVideoCountDown");
            OnGameOver();
        }

        public void OnShowRank()
        {
            WindowManager.Instance.OpenWindow("RankWindow", null, (arg1, arg2) =>
            {
            },null,LoadSceneMode.Additive);
        }


        public void OnShowWeapon()
        {
            OnWeaponBack();
        }

        #endregion

        /// <summary>
        /// Static, so the request is shared by every instance of this window until CheckVideoStatus
        /// clears it.
        /// </summary>
        private static bool _needPlayVideo = false;

        /// <summary>
        /// Does nothing when ads are removed. Otherwise it plays the reborn ad if one was requested
        /// and reports to ConditionManager whether a reward was played. The request is then
        /// cleared, so each request plays one ad.
        /// </summary>
        private void CheckVideoStatus()
        {
            if (_removeAds) return;

            Logger.Log("Battle UI Check video state");
            MyExtraVideoState = AdsManager.Instance.MyRewadVideoState;

            if (_needPlayVideo)
            {
                AdsManager.Instance.ShowReward(AdsManager.RebornId, RewardSourceType.RebornReward);
                ConditionManager.Instance.UpdateCondition(ConditionItemType.RewardPlayedType, true);
            }
            else
            {
                ConditionManager.Instance.UpdateCondition(ConditionItemType.RewardPlayedType, false);
            }

            _needPlayVideo = false;
        }

        private void CheckAdsSheet()
        {
            AdsManager.Instance.ShowSheet();
        }
    }
}
