// Stand-in for the Together ads SDK (TGSDK). A stand-in: it does not reach the real service. Calls are recorded
// and logged; the SDK's callbacks fire over the next frames on the engine's clock: after PreloadAd the rewarded
// video counts as loaded, and ShowAd plays it (show, complete and reward, close).
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Together
{
    public enum TGPayingUser
    {
        TGNonPayingUser = 0
    }

    public static class TGSDK
    {
        public static Action<string> SDKInitFinishedCallback;
        public static Action<string> PreloadAdSuccessCallback;
        public static Action<string> PreloadAdFailedCallback;
        public static Action<string> CPAdLoadedCallback;
        public static Action<string> VideoAdLoadedCallback;
        public static Action<string> AdShowSuccessCallback;
        public static Action<string> AdShowFailedCallback;
        public static Action<string> AdCompleteCallback;
        public static Action<string> AdCloseCallback;
        public static Action<string> AdClickCallback;
        public static Action<string> AdRewardSuccessCallback;
        public static Action<string> AdRewardFailedCallback;

        /// <summary>The calls made, in order (stand-in only).</summary>
        public static readonly List<string> Calls = new List<string>();

        private static TGSDKRunner _runner;
        private static bool _videoLoaded;
        private static bool _showing;

        public static void Initialize(string appId, string channelId)
        {
            Record("Initialize " + appId + " " + channelId);
            Later(1, () => Fire(SDKInitFinishedCallback, "init " + appId));
        }

        public static void TagPayingUser(TGPayingUser user, string currency, float currentAmount, float totalAmount)
        {
            Record("TagPayingUser " + user + " " + currency + " " + currentAmount + " " + totalAmount);
        }

        public static void PreloadAd()
        {
            Record("PreloadAd");
            Later(1, () => Fire(PreloadAdSuccessCallback, "preloaded"));
            Later(2, () =>
            {
                _videoLoaded = true;
                Fire(VideoAdLoadedCallback, "video loaded");
            });
        }

        public static bool CouldShowAd(string sceneId)
        {
            Runner();
            return _videoLoaded && !_showing;
        }

        /// <summary>The stand-in has no custom (CP) images: null.</summary>
        public static string GetCPImagePath(string sceneId)
        {
            return null;
        }

        public static void ShowCPView(string sceneId)
        {
            Record("ShowCPView " + sceneId);
        }

        public static void ReportCPClose(string sceneId)
        {
            Record("ReportCPClose " + sceneId);
        }

        public static void ShowAd(string sceneId)
        {
            Record("ShowAd " + sceneId);
            if (!CouldShowAd(sceneId))
            {
                Later(1, () => Fire(AdShowFailedCallback, sceneId));
                return;
            }
            _showing = true;
            Later(1, () => Fire(AdShowSuccessCallback, sceneId));
            Later(2, () =>
            {
                Fire(AdCompleteCallback, sceneId);
                Fire(AdRewardSuccessCallback, sceneId);
            });
            Later(3, () =>
            {
                _showing = false;
                Fire(AdCloseCallback, sceneId);
            });
        }

        private static void Record(string call)
        {
            Runner();
            Calls.Add(call);
            Debug.Log("[TGSDK stand-in] " + call);
        }

        private static void Fire(Action<string> callback, string message)
        {
            if (callback != null) callback(message);
        }

        private static void Later(int frames, Action action)
        {
            Runner().Queue(Time.frameCount + frames, action);
        }

        private static TGSDKRunner Runner()
        {
            if (_runner == null)
            {
                // A new engine run: nothing is loaded or showing yet.
                _videoLoaded = false;
                _showing = false;
                var go = new GameObject("[TGSDK]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<TGSDKRunner>();
            }
            return _runner;
        }
    }

    /// <summary>Runs the SDK's callbacks on the frames they are due.</summary>
    internal sealed class TGSDKRunner : MonoBehaviour
    {
        private readonly List<KeyValuePair<int, Action>> _queue = new List<KeyValuePair<int, Action>>();

        internal void Queue(int frame, Action action)
        {
            _queue.Add(new KeyValuePair<int, Action>(frame, action));
        }

        private void Update()
        {
            var due = _queue.FindAll(p => p.Key <= Time.frameCount);
            foreach (var p in due)
            {
                _queue.Remove(p);
                p.Value();
            }
        }
    }
}
