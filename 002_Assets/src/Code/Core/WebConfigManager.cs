using Assets.Code.Utils;
using Newtonsoft.Json;

namespace Code.Core
{
    /// <summary>
    /// The operating config (shop, ads limits and rewards), read from the shipped Configs/WebConfig.json on first use.
    /// </summary>
    public class WebConfigManager
    {
        private const string ConfigFile = "WebConfig.json";

        private static WebConfigManager _instance;

        public static WebConfigManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WebConfigManager();
                }
                return _instance;
            }
        }

        public WebConfig Config { get; private set; }

        private WebConfigManager()
        {
            Config = JsonConvert.DeserializeObject<WebConfig>(FileHelper.SimpleLoad(FileHelper.ResourceConfigPath + ConfigFile));
        }
    }

    public class WebConfig
    {
        public OtherConfig OtherConfig;
    }

    public class OtherConfig
    {
        // the shop sells
        public bool CanBuy;
        // rewarded videos on the main screen a day
        public int MaxMainScreenAdsOneDay;
        // the ad scenes that rewarded videos are played in, the first one ready is used
        public string[] VideoAdsSceneNames;
        // after MaxAdsPlayCount videos within AdsWaitDurationS seconds, videos wait that long
        public int AdsWaitDurationS;
        public int MaxAdsPlayCount;
        // gold for a main screen video, and for the first one of the day
        public int WatchVideoReward;
        public int DailyFirstWatchVideoReward;
    }
}
