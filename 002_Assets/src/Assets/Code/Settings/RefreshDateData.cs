using Assets.Code.Models;
using System;
using System.Collections.Generic;

namespace Assets.Code.Settings
{
    /// <summary>
    /// 一些与时间有关的要刷新的内容， 也可以扩展
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class RefreshDateData : global::Code.Settings.PlayerData.BaseDataSave
    {
        [Newtonsoft.Json.JsonProperty]
        public DateTime LastRefreshTime;

        [Newtonsoft.Json.JsonProperty]
        public DateTime AdsNextAvailableTime;

        [Newtonsoft.Json.JsonProperty]
        public DateTime AdsLastWatchTime;

        [Newtonsoft.Json.JsonProperty]
        public DateTime AdsStartWatchTime;

        [Newtonsoft.Json.JsonProperty]
        public bool IsOverWatched;

        /// <summary>
        /// This field is not serialized itself; it is saved through the AdsWatchedCount property.
        /// </summary>
        private int _adsWatchedCount;
        private int _mainscreenAdsWatchedCount;

        [Newtonsoft.Json.JsonProperty]
        public Dictionary<RefreshDateType, RefreshDate> AccessDateDict =
            new Dictionary<RefreshDateType, RefreshDate>();

        /// <summary>
        /// These defaults apply only to fresh saves. CheckRefresh overwrites them from GameConfig
        /// on the first call of each new day.
        /// </summary>
        private int _coinRebornLeftCount = 10;
        private int _freeRebornLeftCount = 10;

        /// <summary>
        /// 评价还有多少次
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int RateLeftCount = 1;

        [Newtonsoft.Json.JsonProperty]
        public int AdsWatchedCount
        {
            get { return _adsWatchedCount; }
            set
            {
                if (value != _adsWatchedCount)
                {
                    InvokeDataChange();
                }
                _adsWatchedCount = value;
            }
        }


        [Newtonsoft.Json.JsonProperty]
        public int MainscreenAdsWatchedCount
        {
            get { return _mainscreenAdsWatchedCount; }
            set
            {
                if (value != _mainscreenAdsWatchedCount)
                {
                    InvokeDataChange();
                }
                _mainscreenAdsWatchedCount = value;
            }
        }

        [Newtonsoft.Json.JsonProperty]
        public int CoinRebornLeftCount
        {
            get { return _coinRebornLeftCount; }
            set
            {
                if (value != _coinRebornLeftCount)
                {
                    InvokeDataChange();
                }
                _coinRebornLeftCount = value;
            }
        }

        [Newtonsoft.Json.JsonProperty]
        public int FreeRebornLeftCount
        {
            get { return _freeRebornLeftCount; }
            set
            {
                if (value != _freeRebornLeftCount)
                {
                    InvokeDataChange();
                }
                _freeRebornLeftCount = value;
            }
        }

        public void CheckRefresh(DateTime date)
        {
            // Only calendar dates are compared. A default LastRefreshTime (DateTime.MinValue)
            // differs from any real day, so the first call on a fresh save resets the counters.
            if (LastRefreshTime.Date != date.Date)
            {
                LastRefreshTime = date;
                CoinRebornLeftCount = (int)global::Code.Settings.GameConfig.Instance.MaxCoinRebornLeftCount;
                FreeRebornLeftCount = (int)global::Code.Settings.GameConfig.Instance.MaxFreeRebornLeftCount;
                MainscreenAdsWatchedCount = 0;
                // A negative RateLeftCount is never reset here, so it stays negative across days.
                if (RateLeftCount >= 0)
                {
                    RateLeftCount = (int) global::Code.Settings.GameConfig.Instance.MaxRateLeftCount;
                }
            }
        }

        /// <summary>
        /// 检查是否可以播放广告
        /// </summary>
        /// <returns></returns>
        public bool CheckCanPlayAds()
        {
            bool canPlay = true;
            var cfg = global::Code.Core.WebConfigManager.Instance.Config.OtherConfig;
            DateTime date = DateTime.Now;
            // Over the limit, the first call opens a cooldown of AdsWaitDurationS measured from
            // AdsStartWatchTime. Later calls allow play again once that time has passed, and they
            // clear the count.
            if (_adsWatchedCount >= cfg.MaxAdsPlayCount)
            {
                canPlay = false;
                if (!IsOverWatched)
                {
                    IsOverWatched = true;
                    // e.g. a burst that started at 10:00 with AdsWaitDurationS 3600 becomes
                    // available again at 11:00.
                    AdsNextAvailableTime = AdsStartWatchTime + new TimeSpan(0, 0, cfg.AdsWaitDurationS);
                    Umeng.Analytics.Event("ads_overwatch");
                    InvokeDataChange();
                }
                else
                {
                    if (AdsNextAvailableTime < date)
                    {
                        IsOverWatched = false;
                        // This writes the field directly, so the setter's notification is skipped
                        // and the explicit call below replaces it.
                        _adsWatchedCount = 0;
                        InvokeDataChange();
                        canPlay = true;
                    }
                }
            }
            return canPlay;
        }

        /// <summary>
        /// 更新广告观看的次数
        /// </summary>
        public void UpdatePlayAdsCount()
        {
            DateTime date = DateTime.Now;
            var diff = date - AdsLastWatchTime;
            var diffTotalSeconds = diff.TotalSeconds;
            
            var cfg = global::Code.Core.WebConfigManager.Instance.Config.OtherConfig;
            // A watch counts toward the current burst if it comes within AdsWaitDurationS /
            // MaxAdsPlayCount seconds of the previous one, e.g. 3600 / 5 = 720 s. The double cast
            // keeps the fraction, so 100 / 3 gives 33.3 rather than 33.
            if (diffTotalSeconds <= (double)cfg.AdsWaitDurationS / cfg.MaxAdsPlayCount)
            {
                AdsWatchedCount++;
            }
            else
            {
                // A slower watch starts a new burst at this time.
                AdsWatchedCount = 1;
                AdsStartWatchTime = date;
            }
            AdsLastWatchTime = date;
        }

        /// <summary>
        /// 检查刷新
        /// </summary>
        public void CheckRefreshDate(RefreshDateType type)
        {
            DateTime date = DateTime.Now;
            Logger.LogFormat("Refresh " + type);
            // The indexer throws if the type has no entry; AfterLoaded adds one for each enum
            // value.
            var refreshDate = AccessDateDict[type];
            // Abs makes a clock set back by a day trigger a refresh as well.
            if (UnityEngine.Mathf.Abs((date.Date - refreshDate.RefreshDateTime.Date).Days) >= 1)
            {
                // The counter is cleared before RefreshAction runs, so the action sees zero.
                refreshDate.CheckTimes = 0;
                if (refreshDate.RefreshAction != null)
                {
                    refreshDate.RefreshAction();
                }
                refreshDate.RefreshDateTime = date;
            }
        }

        public override void AfterLoaded()
        {
            // Fills in enum values that have no entry in the loaded save, while loaded entries are
            // kept. New entries are stamped with the current time, so they first refresh on the
            // next day.
            if (AccessDateDict.Count < Enum.GetValues(typeof(RefreshDateType)).Length)
            {
                var types = Enum.GetValues(typeof(RefreshDateType));
                foreach (RefreshDateType type in types)
                {
                    if (AccessDateDict.ContainsKey(type))
                    {
                        continue;
                    }
                    RefreshDate refreshDate = new RefreshDate()
                    {
                        RefreshDateTime = DateTime.Now
                    };
                    AccessDateDict.Add(type, refreshDate);
                }
            }
        }
    }
}
