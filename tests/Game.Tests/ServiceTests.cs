using System;
using System.Linq;
using System.Net.Http;
using Code.Settings;
using Code.Settings.PlayerData;
using Microsoft.AspNetCore.Builder;
using Umeng;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's web server stand-in on a free local port, shared by the tests of this class.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly WebApplication App;
        public readonly string Url;

        public ServerFixture()
        {
            // Port 0 lets the system pick a free port. The real address can only be read from
            // App.Urls after the start.
            App = GameServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0" });
            App.StartAsync().Wait();
            Url = App.Urls.First();
        }

        /// <summary>Starts the game and points its server addresses at the stand-in.</summary>
        public string StartGame(string persistent = null)
        {
            // Every start in these tests goes through here, so the game always points at this
            // server.
            persistent = Host.StartGame(persistent);
            GameSettings.RedeemUrl = Url + "/code";
            GameSettings.LeaderBoardUrl = Url;
            GameSettings.TransferUploadUrl = Url + "/transfer/upload";
            GameSettings.TransferDownloadUrl = Url + "/transfer/download";
            return persistent;
        }

        public void Dispose()
        {
            // The server is stopped once, after all the tests of the class have run.
            App.StopAsync().Wait();
        }
    }

    public class ServiceTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _server;

        public ServiceTests(ServerFixture server)
        {
            _server = server;
        }

        private static PlayerSaveData Data
        {
            get { return GameSettings.Instance.PlayerSaveData; }
        }

        private static string Toast()
        {
            var toast = Host.Find("UIRoot/FloatingCanvas/Background/Content");
            // With no toast showing, null is returned.
            return toast == null ? null : toast.GetComponent<UnityEngine.UI.Text>().text;
        }

        private static void Redeem(string code)
        {
            Host.Type("UIRoot/Setting/RedeemCode", code);
            // A single frame is run, so the wait for the answer is left to the caller.
            Host.Click("UIRoot/Setting/RedeemButton", 1);
        }

        [Fact]
        public void ARedeemCodeGrantsItsItemsOnceAndBadCodesArePrompted()
        {
            _server.StartGame();
            Host.Click("UIRoot/BottomCanvas/Setting", 30);
            Redeem("WELCOME");
            // The good code gives 500 gold.
            Host.FramesUntilAnswered(() => Data.Inventory.GetNum(ItemId.Gold) == 500, "the good code was not granted");
            // Three simulated seconds pass before the next redeem is made.
            Host.Frames(90);

            Redeem("WELCOME");
            Host.FramesUntilAnswered(() => Toast() == "兑换码已使用过", "no prompt for a used code");
            Host.Frames(90);
            Redeem("NO-SUCH-CODE");
            Host.FramesUntilAnswered(() => Toast() == "兑换码未找到", "no prompt for an unknown code");
            // The gold is still 500: the code was granted once only.
            Assert.Equal(500, Data.Inventory.GetNum(ItemId.Gold));
        }

        [Fact]
        public void TheTransferCodeCarriesTheSaveToANewDevice()
        {
            _server.StartGame();
            Data.Inventory.Add(ItemId.Gold, 777);
            // a save last refreshed yesterday gets the day's refresh on the new device
            Data.MyRefreshDateData.LastRefreshTime = DateTime.Now.AddDays(-1);
            // With the count at 0, the daily refresh can be seen once the save reaches the new
            // device.
            Data.MyRefreshDateData.CoinRebornLeftCount = 0;
            GameSettings.Save();
            Host.Click("UIRoot/BottomCanvas/Setting", 30);
            Host.Click("UIRoot/Setting/TransferButton", 30);
            Host.Click("UIRoot/TransferWindow/OldButtonPanel/OldButton");
            string code = null;
            Host.FramesUntilAnswered(() => (code = Host.Text("UIRoot/TransferWindow/OldAccount/TransferCode")).All(char.IsDigit), "no transfer code");

            // A second start on a new persistent folder acts as the new device, so it starts with
            // no gold.
            _server.StartGame();
            Assert.Equal(0, Data.Inventory.GetNum(ItemId.Gold));
            Host.Click("UIRoot/BottomCanvas/Setting", 30);
            Host.Click("UIRoot/Setting/TransferButton", 30);
            Host.Click("UIRoot/TransferWindow/NewButtonPanel/NewButton");
            // Putting a leading 0 in front makes a code the server does not know.
            Host.Type("UIRoot/TransferWindow/NewAccount/InputCode", "0" + code);
            Host.Click("UIRoot/TransferWindow/NewAccount/TransferButton", 1);
            Host.FramesUntilAnswered(() => Toast() == "Transfer failed: wrong code", "no prompt for a wrong code");
            Host.Type("UIRoot/TransferWindow/NewAccount/InputCode", code);
            Host.Click("UIRoot/TransferWindow/NewAccount/TransferButton", 1);
            Host.FramesUntilAnswered(() => Data.Inventory.GetNum(ItemId.Gold) == 777, "the save was not carried over");
            // The day-old save has had its daily refresh applied on arrival.
            Assert.Equal((int)GameConfig.Instance.MaxCoinRebornLeftCount, Data.MyRefreshDateData.CoinRebornLeftCount);
            // Once the save is carried over, the game restarts at the splash.
            Host.FramesUntilAnswered(() => Host.Find("SplashCanvas") != null, "the game did not restart");
        }

        [Fact]
        public void WhenTheServerFailsTheRedeemAndTheTransferSaySo()
        {
            _server.StartGame();
            // All three addresses point at a path the server has no handler for.
            GameSettings.RedeemUrl = GameSettings.TransferUploadUrl = GameSettings.TransferDownloadUrl = _server.Url + "/missing";
            Host.Click("UIRoot/BottomCanvas/Setting", 30);
            Redeem("WELCOME");
            Host.FramesUntilAnswered(() => Toast() == "未知错误", "no prompt for a failed redeem");

            Host.Click("UIRoot/Setting/TransferButton", 30);
            Host.Click("UIRoot/TransferWindow/OldButtonPanel/OldButton");
            Host.FramesUntilAnswered(() => Host.Text("UIRoot/TransferWindow/OldAccount/TransferCode") == "Error [-1]", "no error for a failed upload");
            Host.Click("UIRoot/TransferWindow/BackButton");
            Host.Click("UIRoot/Setting/TransferButton", 30);
            Host.Click("UIRoot/TransferWindow/NewButtonPanel/NewButton");
            Host.Type("UIRoot/TransferWindow/NewAccount/InputCode", "123456");
            Host.Click("UIRoot/TransferWindow/NewAccount/TransferButton", 1);
            Host.FramesUntilAnswered(() => Toast() == "Transfer failed: network error", "no prompt for a failed download");
        }

        [Fact]
        public void TheRankWindowShowsTheBoardAndThePlayersOwnRankAndName()
        {
            _server.StartGame();
            using (var http = new HttpClient())
            {
                // Each entry is "name:score", posted as another player.
                foreach (var other in new[] { "Ann-1:900", "Bob-2:300" })
                {
                    var parts = other.Split(':');
                    http.PostAsync(_server.Url + "/leaderboard/Classic", new FormUrlEncodedContent(new[]
                    {
                        new System.Collections.Generic.KeyValuePair<string, string>("playerName", parts[0]),
                        new System.Collections.Generic.KeyValuePair<string, string>("score", parts[1]),
                        new System.Collections.Generic.KeyValuePair<string, string>("extra", "{\"GunId\":1001}")
                    })).Wait();
                }
            }
            Code.Settings.GameSettings.Instance.PlayerSaveData.MyRecordData.GetPlayerName();
            Assets.Code.Core.LeaderBoardManager.LeaderBoardManager.Instance.SubmitScore(Assets.Code.Core.LeaderBoardManager.LeaderBoardType.Classic, 500);
            // 500 falls between 900 and 300, so the player ranks second.
            Host.Frames(10);
            Host.Click("UIRoot/BottomCanvas/Rank", 30);
            // A third row (#2) means all three scores are shown.
            Host.FramesUntilAnswered(() => Host.Find("UIRoot/RankWindow/RankList/Content/RankItem(Clone)#2") != null, "the board did not show");
            Host.FramesUntilAnswered(() => Host.Find("UIRoot/RankWindow/SelfPanel") != null, "the own rank did not show");
            // The name is posted as "Ann-1" and shown as "Ann": the part after the dash is not
            // displayed.
            Assert.Equal("Ann", Host.Text("UIRoot/RankWindow/RankList/Content/RankItem(Clone)#0/Name"));
            Assert.Equal("2", Host.Text("UIRoot/RankWindow/SelfPanel/RankItem/Rank"));
            Assert.Equal("500", Host.Text("UIRoot/RankWindow/SelfPanel/RankItem/Score"));

            Host.Type("UIRoot/RankWindow/NameField", "Sharpshooter");
            Host.FramesUntilAnswered(() => Data.MyRecordData.UserName.StartsWith("Sharpshooter-"), "the name did not change");
            // Going to another mode and back loads the board again with the new name.
            Host.Click("UIRoot/RankWindow/Modes/Timing");
            Host.Click("UIRoot/RankWindow/Modes/Classic");
            Host.FramesUntilAnswered(() => Host.Find("UIRoot/RankWindow/RankList/Content/RankItem(Clone)#1/Name") != null
                && Host.Text("UIRoot/RankWindow/RankList/Content/RankItem(Clone)#1/Name") == "Sharpshooter", "the board does not show the new name");
            // a name of characters that names cannot hold is an empty one
            Host.Type("UIRoot/RankWindow/NameField", "/");
            // The name from before is kept.
            Assert.StartsWith("Sharpshooter-", Data.MyRecordData.UserName);
        }

        [Fact]
        public void TheStartScreenAdPaysItsReward()
        {
            _server.StartGame();
            Host.Tap("AdTarget/WatchAd");
            Host.FramesUntilAnswered(() => Data.Inventory.GetNum(ItemId.Gold) > 0, "the ad paid nothing");
            // The save started with no gold, so the gold is exactly the first daily video reward.
            Assert.Equal(Code.Core.WebConfigManager.Instance.Config.OtherConfig.DailyFirstWatchVideoReward, Data.Inventory.GetNum(ItemId.Gold));
        }
    }
}
