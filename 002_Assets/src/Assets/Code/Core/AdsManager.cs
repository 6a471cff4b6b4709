/*
 * Drives video and interstitial ads through TGSDK, plus an Admob banner, from one component
 * reachable through Instance. Start initializes the SDK, then registers its callbacks and
 * preloads; SDK callbacks are translated into Admob event names and funneled into OnRewardEvent,
 * which updates MyRewadVideoState on the game thread and notifies listeners. ShowReward records
 * the caller's callback and source, enforces the daily ad limit kept in the player's save data,
 * then shows a ready scene behind a Waiting window that closes when the ad opens.
 */
using admob;
using Code.Settings;
using System;
using UnityEngine;
using Umeng;
using Assets.Code.Core;
using Assets.Code.Core.Window;
using Assets.Code.Utils;
using Together;
using Assets.Code.Conditions;

namespace Assets.Code.Core
{
    public class AdsManager : MonoBehaviour
    {
        public static readonly string BannerId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
        public static readonly string SheetId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
        public static readonly string Reward1Id = "YOUR_ADMOB_REWARDED_AD_UNIT_ID";
        public static readonly string HomePageId = "YOUR_TGSDK_HOMEPAGE_SCENE_ID";
        public static readonly string RebornId = "YOUR_TGSDK_REBORN_SCENE_ID";
        public static readonly string DoubleCoinId = "YOUR_TGSDK_DOUBLECOIN_SCENE_ID";
        public static readonly string GameFinishSheetId = "YOUR_TGSDK_GAMEFINISH_SCENE_ID";
        public static readonly string BuyWeaponId = "YOUR_TGSDK_BUYWEAPON_SCENE_ID";

        public static readonly string ChannelId = "YOUR_CHANNEL_ID";
        public static readonly string OnewayiOSId = "YOUR_ONEWAY_IOS_ID";
        public static readonly string OnewayAndroidId = "YOUR_ONEWAY_ANDROID_ID";
        public static readonly string TgSdkAndroidId = "YOUR_TGSDK_ANDROID_APP_ID";

        public static AdsSourceType SourceType;
        public static AdsManager Instance;
        /// <summary>
        /// Last state reported by the SDK; every event reaching OnRewardEvent overwrites it.
        /// </summary>
        public RewardVideoState MyRewadVideoState = RewardVideoState.AdUnHandle;
        public event Action<RewardVideoState, RewardSourceType> OnRewardChanged;
        /// <summary>
        /// Set by ShowReward and passed back with every state change, so events are tagged with the
        /// source of the most recent ShowReward call.
        /// </summary>
        private RewardSourceType _rewardSourceType;
        /// <summary>
        /// Per-call callback from ShowReward; nothing here clears it, so it keeps receiving later
        /// state changes until the next ShowReward replaces it.
        /// </summary>
        private Action<RewardVideoState, RewardSourceType> _rewardAction;
        private void Awake()
        {
            // The first instance to wake becomes the singleton; later ones leave Instance
            // unchanged.
            if (Instance == null)
            {
                Instance = this;
            }
        }

        private void Start()
        {
            // Initialization runs before callbacks are registered and preloading starts.
            Init();
            PreloadAds();
        }

        public void Init()
        {
            // The finish callback is assigned before Initialize so it is in place when the SDK
            // reports completion; it tags the user as non-paying with zero amounts.
            TGSDK.SDKInitFinishedCallback = (string msg) =>
            {
                //用户初始化身份为低价值用户 非付费用户
                TGSDK.TagPayingUser(TGPayingUser.TGNonPayingUser, "CNY", 0, 0);
                Logger.LogFormat("TGSDK finished : " + msg);
            };
            TGSDK.Initialize(TgSdkAndroidId, ChannelId);

        }

        //聚合广告回调
        private void OnRewardEvent(string eventName, string msg)
        {
            // Handling is deferred through RunInGameThread so state changes, window calls and
            // listener notifications run on the game thread.
            GameController.Instance.RunInGameThread(() =>
            {
                Logger.Log("On reward event:" + eventName + " msg: " + msg);
                if (eventName == AdmobEvent.onAdLoaded)
                {
                    MyRewadVideoState = RewardVideoState.AdLoaded;
                }
                else if (eventName == AdmobEvent.onRewarded)
                {
                    // Besides the state change, a reward also raises the global DailyWatchAds
                    // event and an analytics event.
                    MyRewadVideoState = RewardVideoState.AdRewarded;
                    //奖励 
                    GlobalNofitier.Instance.Send(GlobalEvent.DailyWatchAds, GlobalEventArgs.DefaultNothing);
                    Analytics.Event("ads_rewarded", "Admob");
                }
                else if (eventName == AdmobEvent.onAdClosed)
                {
                    MyRewadVideoState = RewardVideoState.AdClosed;
                }
                else if (eventName == AdmobEvent.onAdFailedToLoad)
                {
                    // A load failure is reported as AdClosed, so listeners treat it the same as a
                    // closed ad.
                    MyRewadVideoState = RewardVideoState.AdClosed;
                }
                else if (eventName == AdmobEvent.onAdOpened)
                {
                    //1关闭加载图标
                    WindowManager.Instance.CloseWindow("Waiting");
                    MyRewadVideoState = RewardVideoState.AdStartPlaying;
                }
                else
                {
                    MyRewadVideoState = RewardVideoState.AdUnHandle;
                }
                // Listeners hear every event, including loads triggered by preloading, not only
                // events that follow ShowReward.
                InvokeCallback();
            });
        }

        private void InvokeCallback()
        {
            // Event subscribers are notified first, then the callback stored by the latest
            // ShowReward.
            if (OnRewardChanged != null)
            {
                OnRewardChanged(MyRewadVideoState, _rewardSourceType);
            }

            if (_rewardAction != null)
            {
                _rewardAction(MyRewadVideoState, _rewardSourceType);
            }
        }

        private void OnSheetEvent(string eventName, string msg)
        {
            Logger.Log("On sheet event:" + eventName + " msg:" + msg);
            if (eventName == AdmobEvent.onAdClosed)
            {

            }
        }

        /// <summary>
        /// Registers TGSDK callbacks and starts preloading; the loaded, show-success, close and
        /// reward-success callbacks are mapped to the matching Admob event names so one handler
        /// covers both. Callbacks are assigned rather than added, so calling this again replaces
        /// them.
        /// </summary>
        public void PreloadAds(AdsSourceType type = AdsSourceType.Admob)
        {
            //TGSDK预加载视频广告
            TGSDK.PreloadAdSuccessCallback = (string msg) =>
            {
                TGSDK.PreloadAdFailedCallback("PreloadAdSuccessCallback : " + msg);
            };

            TGSDK.PreloadAdFailedCallback = (string msg) =>
            {
                Logger.LogWarningFormat("PreloadAdFailedCallback : " + msg);
            };


            TGSDK.CPAdLoadedCallback = (string msg) =>
            {

            };

            TGSDK.VideoAdLoadedCallback = (string msg) =>
            {
                OnRewardEvent(AdmobEvent.onAdLoaded, msg);
               
            };

            TGSDK.AdShowSuccessCallback = (string msg) =>
            {
                OnRewardEvent(AdmobEvent.onAdOpened, msg);
            };

            TGSDK.AdShowFailedCallback = (string msg) =>
            {

            };

            TGSDK.AdCompleteCallback = (string msg) =>
            {

            };

            TGSDK.AdCloseCallback = (string msg) =>
            {
                OnRewardEvent(AdmobEvent.onAdClosed, msg);
            };

            TGSDK.AdClickCallback = (string msg) =>
            {

            };

            TGSDK.AdRewardSuccessCallback = (string msg) =>
            {
                OnRewardEvent(AdmobEvent.onRewarded, msg);
            };

            TGSDK.AdRewardFailedCallback = (string msg) =>
            {

            };
            // Preloading starts only after every callback is assigned, so early load events reach
            // the handlers.
            TGSDK.PreloadAd();
        }

        public void ShowBanner()
        {
            // The banner needs both the NeedBanner setting and no purchased NoAds.
            if (GameSettings.NeedBanner && !GameSettings.Instance.PlayerSaveData.MyStoreData.NoAds)
            {
                Admob.Instance().showBannerRelative(new AdSize(-1, 40), AdPosition.BOTTOM_CENTER, 0, "defaultBanner");

            }
        }

        public void HideBanner()
        {
        }

        public void ShowSheet()
        {
            // Interstitials need NoAds off and the AdsSheet condition from ConditionManager met;
            // they use the game-finish scene and leave the reward callback and source untouched.
            if (!GameSettings.Instance.PlayerSaveData.MyStoreData.NoAds)
            {
                var isMeet = ConditionManager.Instance.CheckCondition(ConditionType.AdsSheet);
                if (isMeet)
                {
                    ShowTgSdkReward(GameFinishSheetId);
                }
            }
        }

        public void ShowReward(string rewardName, RewardSourceType sourceType, Action<RewardVideoState, RewardSourceType> rewardCallback = null)
        {
            Logger.Log("Show reward" + sourceType);
            // Callback and source are stored before any check, so even a call stopped by the limit
            // dialog or by having no ready scene replaces the previous callback.
            _rewardAction = rewardCallback;
            _rewardSourceType = sourceType;

            // Reborn and extra rewards bypass the daily ad limit.
            var ignore = sourceType == RewardSourceType.RebornReward || sourceType == RewardSourceType.ExtraReward;
            if (!ignore && !global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CheckCanPlayAds())
            {
                // Limit reached: a dialog counts down to AdsNextAvailableTime and nothing is
                // played.
                var context = new CommonDialogContext()
                {
                    Title = SmartLocalization.LanguageManager.Instance.GetTextValue("Rate_title"),
                    Content = "Next",
                    OkText = SmartLocalization.LanguageManager.Instance.GetTextValue("Prompt_ok"),
                    OkActionCallback = () =>
                    {
                        WindowManager.Instance.CloseWindow("CommonDialog");
                    },
                    UpdateCallback = (obj) =>
                    {
                        var endTime = global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyRefreshDateData.AdsNextAvailableTime;
                        // Recomputed on every dialog update; for example 3725 seconds left shows
                        // 01:02:05, and once the remaining time reaches zero the dialog confirms
                        // itself and closes.
                        var nextDate = endTime - DateTime.Now;
                        obj.Content.text = SmartLocalization.LanguageManager.Instance.GetTextValue("Prompt_nextads") +
                            "\n<size=60>" + string.Format("{0:D2}:{1:D2}:{2:D2}", nextDate.Hours, nextDate.Minutes, nextDate.Seconds) + "</size>";
                        if (nextDate.TotalSeconds <= 0)
                        {
                            obj.OnOk();
                        }
                    }
                };
                WindowManager.Instance.OpenWindow("CommonDialog", null, null, context);
                return;
            }


            // The incoming rewardName is replaced by a randomly chosen ready scene; null means
            // nothing is shown and this call triggers no callback.
            rewardName = GetCanShowVideoScene(null,ignore);
            if (rewardName != null)
            {
                Logger.Log("Show reward1");
                // The Waiting window covers the gap until onAdOpened closes it; the window gets a
                // 5-second timeout.
                WindowManager.Instance.OpenWindow("Waiting", null, null, new WaitingWindowContext { TimeoutS = 5 });

                //统计播放次数
                if (sourceType != RewardSourceType.RebornReward)
                {
                    // Only reborn plays skip the count, so extra rewards bypass the limit check
                    // but still count toward it.
                    global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyRefreshDateData.UpdatePlayAdsCount();
                }
                ShowTgSdkReward(rewardName);

                Umeng.Analytics.Event("ads_show");
            }
        }

        /// <summary>
        /// 在显示广告前 需要尝试先展示加载图片层
        /// </summary>
        /// <param name="sceneId"></param>
        public void ShowTgSdkReward(string sceneId)
        {
            // Nothing happens if the scene is not ready. When the scene has a CP image, the CP
            // view is shown and its close reported before the video itself.
            if (TGSDK.CouldShowAd(sceneId))

            {
                //自定义插屏展示
                var cpImagePath = TGSDK.GetCPImagePath(sceneId);
                if (cpImagePath != null)
                {
                    Logger.LogFormat("cpImagePath : " + cpImagePath);

                    //在显示广告前 需要尝试先展示加载图片层
                    TGSDK.ShowCPView(sceneId);

                    //CP广告 点击关闭时 建议调用复位API 执行下一个轮训
                    TGSDK.ReportCPClose(sceneId);
                }
                TGSDK.ShowAd(sceneId);
            }
        }

        public bool IsRewardLoaded(string sceneName = null,bool isReborn = false)
        {
            // True when GetCanShowVideoScene finds a ready scene, with isReborn bypassing the
            // daily limit.
            return GetCanShowVideoScene(null, isReborn) != null;
        }

        public string GetCanShowVideoScene(string[] allScenes = null,bool isReborn = false)
        {
            // With the daily limit reached, no scene is offered unless isReborn is set.
            if (!isReborn && !global::Code.Settings.GameSettings.Instance.PlayerSaveData.MyRefreshDateData.CheckCanPlayAds())
            {
                return null;

            }
            if (allScenes == null)
            {
                // Without an explicit list, the scene names come from the web config.
                allScenes = global::Code.Core.WebConfigManager.Instance.Config.OtherConfig.VideoAdsSceneNames;
            }
            
            // Shuffling spreads plays across ready scenes: for example [A, B, C] shuffled to [C,
            // A, B] with C not ready returns A.
            MyUtils.Shuffle(allScenes);

            foreach (var scene in allScenes)
            {
                if (TGSDK.CouldShowAd(scene))

                {
                    return scene;
                }
            }
            return null;
        }

    }
}
