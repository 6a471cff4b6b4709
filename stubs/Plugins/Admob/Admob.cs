// Stand-in for the admob Unity plugin (admob). A stand-in: it does not reach the real service; calls are recorded
// and logged, and the banner's state is kept.
using System.Collections.Generic;
using UnityEngine;

namespace admob
{
    public class Admob
    {
        private static Admob _instance;

        /// <summary>The calls made, in order (stand-in only).</summary>
        public readonly List<string> Calls = new List<string>();

        public static Admob Instance()
        {
            return _instance ?? (_instance = new Admob());
        }

        /// <summary>The banner shown (null when none): its size, position and instance name.</summary>
        public string Banner { get; private set; }

        public void showBannerRelative(AdSize size, int position, int marginY, string instanceName)
        {
            Banner = size.Width + "x" + size.Height + " at " + position + " margin " + marginY + " " + instanceName;
            Calls.Add("showBannerRelative " + Banner);
            Debug.Log("[admob stand-in] showBannerRelative " + Banner);
        }
    }

    public class AdSize
    {
        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public static class AdPosition
    {
        public const int BOTTOM_CENTER = 8;
    }

    /// <summary>The names of the ad events the plugin reports.</summary>
    public static class AdmobEvent
    {
        public const string onAdLoaded = "onAdLoaded";
        public const string onAdFailedToLoad = "onAdFailedToLoad";
        public const string onAdOpened = "onAdOpened";
        public const string onAdClosed = "onAdClosed";
        public const string onRewarded = "onRewarded";
    }
}
