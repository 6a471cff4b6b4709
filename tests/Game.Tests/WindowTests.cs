using Assets.Code.Core;
using Billing;
using Code.Settings;
using Code.Settings.PlayerData;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The menu windows, opened from the start screen and worked by their buttons.</summary>
    public class WindowTests
    {
        private static PlayerSaveData Data
        {
            get { return GameSettings.Instance.PlayerSaveData; }
        }

        private static string Toast(int index = 0)
        {
            // "#n" picks the n-th floating toast, so index 0 is the first message shown in the
            // test.
            return Host.Text("UIRoot/FloatingCanvas#" + index + "/Background/Content");
        }

        private static void Open(string target, string windowId)
        {
            Host.Tap(target);
            Host.Frames(30);
            Assert.True(Host.WindowLoaded(windowId), windowId + " did not open");
        }

        [Fact]
        public void EveryWindowClosesByItsBackButtonAndByTheBackKey()
        {
            Host.StartGame();
            // Button names and window ids differ, so the two arrays are paired by index.
            var buttons = new[] { "DailyTask", "Achievement", "Rank", "DaysReward", "Setting", "Skills" };
            var windows = new[] { "DailyTask", "Achievement", "RankWindow", "7DaysReward", "Setting", "SkillCollection" };
            for (var i = 0; i < buttons.Length; i++)
            {
                Host.Click("UIRoot/BottomCanvas/" + buttons[i], 30);
                Assert.True(Host.WindowLoaded(windows[i]), windows[i] + " did not open");
                Host.Click("UIRoot/" + windows[i] + "/BackButton");
                Assert.Null(WindowManager.Instance.GetWindowBy(windows[i]));
            }

            // These windows open from objects on the start screen and are closed by the back key.
            foreach (var target in new[] { "Weapon", "Shop", "Property", "Collection", "SceneMap" })
            {
                Open(target, target);
                Input.HostKey(KeyCode.Escape);
                Host.Frames(10);
                Assert.Null(WindowManager.Instance.GetWindowBy(target));
            }
            Assert.True(Host.WindowLoaded("Start"));
        }

        [Fact]
        public void WeaponBuysWithGoldAndRefusesACashPurchaseTheStoreDoesNotPay()
        {
            Host.StartGame();
            Open("Weapon", "Weapon");
            // Gun #1 is product 1002; with no gold, Use opens the shop instead of buying.
            Host.Click("UIRoot/Weapon/Main/GunList/Content/GunSelectedItem(Clone)#1");
            Host.Click("UIRoot/Weapon/Main/UseButton", 30);
            Assert.False(Data.ProductData.IsOwned(1002));
            Assert.True(Host.WindowLoaded("Shop"));
            Input.HostKey(KeyCode.Escape);
            Host.Frames(10);

            // 600 gold less the 500 price of gun 1002 leaves 100.
            Data.Inventory.Add(ItemId.Gold, 600);
            Open("Weapon", "Weapon");
            Host.Click("UIRoot/Weapon/Main/GunList/Content/GunSelectedItem(Clone)#1");
            Host.Click("UIRoot/Weapon/Main/UseButton");
            Assert.True(Data.ProductData.IsOwned(1002));
            Assert.Equal(1002, Data.EquipmentData.Weapon1.ItemId);
            Assert.Equal(100, Data.Inventory.GetNum(ItemId.Gold));

            // Gun #3 (1004) is a cash purchase; the store answers unpaid by default, so it must
            // not be granted.
            Host.Click("UIRoot/Weapon/Main/GunList/Content/GunSelectedItem(Clone)#3");
            Host.Click("UIRoot/Weapon/Main/UseButton", 30);
            Assert.False(Data.ProductData.IsOwned(1004));
            Assert.Equal("Purchase failed", Toast());
            Host.Click("UIRoot/Weapon/Main/GunList/Content/GunSelectedItem(Clone)#6");
            Host.Click("UIRoot/Weapon/Main/UseButton");
            // The locked gun #6 explains its unlock condition as the third toast of this test.
            Assert.Equal("Score 3000 in one Classic game to unlock", Toast(2));
        }

        [Fact]
        public void ThePropertyUpgradeSpendsGoldOrSaysItIsShort()
        {
            Host.StartGame();
            Open("Property", "Property");
            // 150 gold pays the first Hp upgrade of 100, leaving 50, too little for the next one.
            Data.Inventory.Add(ItemId.Gold, 150);
            Host.Click("UIRoot/Property/PropertyList/Content/PropertyItem(Clone)#0/UpgradeButton");
            Assert.Equal(50, Data.Inventory.GetNum(ItemId.Gold));
            Assert.Equal(1, Data.PlayerAttributeLevelData.GetAttributeLevel(PlayerAttribute.Hp));

            Host.Click("UIRoot/Property/PropertyList/Content/PropertyItem(Clone)#0/UpgradeButton", 30);
            Assert.Equal("Purchase succeeded", Toast());
            Assert.Equal("Not enough gold", Toast(1));
        }

        [Fact]
        public void TheShopPurchaseGoesThroughTheStoreAndOnlyAPaidOneGrants()
        {
            Host.StartGame();
            Open("Shop", "Shop");
            Host.Click("UIRoot/Shop/ItemList/Content/ShopItem(Clone)#0/PurchaseButton", 30);
            Assert.Equal("Purchase failed", Toast());
            Assert.Equal(0, Data.Inventory.GetNum(ItemId.Gold));

            // Reset in finally so later tests again see a store that never pays.
            BillingService.AnswerPaidForTests(true);
            try
            {
                Host.Click("UIRoot/Shop/ItemList/Content/ShopItem(Clone)#0/PurchaseButton", 30);
            }
            finally
            {
                BillingService.AnswerPaidForTests(false);
            }
            Assert.True(Data.Inventory.GetNum(ItemId.Gold) > 0);
        }

        [Fact]
        public void TheWarehouseShowsTheGoldenSniperWhenItIsOwned()
        {
            Host.StartGame();
            Data.ProductData.UnlockItem(1113);
            Open("Weapon", "Weapon");
            Host.Click("UIRoot/Weapon/Main/WarehouseButton", 30);
            Assert.NotNull(Host.Find("UIRoot/WeaponShare/Warehouse/Guns/Sniper/GoldenSniper(Clone)"));
        }

        [Fact]
        public void TheSkillLevelShowsTheGunsStillNeededForTheTopLevel()
        {
            var persistent = Host.StartGame();
            // Owning six guns and reloading from the saved data leaves the top skill level two
            // guns short, so it needs eight.
            for (var id = 1002; Data.ProductData.OwnedCount < 6; id++) Data.ProductData.UnlockItem(id);
            GameSettings.Save();
            // Restarting on the same persistent storage makes the skill window read the saved
            // ownership.
            Host.StartGame(persistent);
            Host.Click("UIRoot/BottomCanvas/Skills", 30);
            Assert.Equal(0f, Host.Find("UIRoot/SkillCollection/LevelUnlock").GetComponent<UnityEngine.UI.Image>().fillAmount);
            Host.Click("UIRoot/SkillCollection/LevelUnlock");
            Assert.Equal("需要解锁2把枪后升级!", Toast());
        }

        [Fact]
        public void TheLoginGiftIsReceivedOncePerDay()
        {
            Host.StartGame();
            Data.LoginGiftData.CanReceiveToday(System.DateTime.Now);
            Host.Click("UIRoot/BottomCanvas/DaysReward", 30);
            // Day one pays 100 gold, moves NextId to 2 and closes the window.
            Host.Click("UIRoot/7DaysReward/Days/DaysRewardItem(Clone)#0/ReceiveButton", 60);
            Assert.Equal(100, Data.Inventory.GetNum(ItemId.Gold));
            Assert.Equal(2, Data.LoginGiftData.NextId);
            Assert.Null(WindowManager.Instance.GetWindowBy("7DaysReward"));

            Host.Click("UIRoot/BottomCanvas/DaysReward", 30);
            // Passes if the button is gone, the click is refused or gold stays 100: a second
            // receive on the same day must pay nothing.
            Assert.False(Host.Find("UIRoot/7DaysReward/Days/DaysRewardItem(Clone)#0/ReceiveButton") != null
                && Host.Find("UIRoot/7DaysReward/Days/DaysRewardItem(Clone)#0/ReceiveButton").GetComponent<UnityEngine.UI.Button>().HostClick()
                && Data.Inventory.GetNum(ItemId.Gold) != 100);
        }

        [Fact]
        public void TheSettingSwitchesAreSavedAndTheLanguageRetextsTheScreen()
        {
            Host.StartGame();
            Host.Click("UIRoot/BottomCanvas/Setting", 30);
            Host.Click("UIRoot/Setting/Music");
            // zh-CN is stored as language id 1; the mode lock texts are redrawn at once.
            Host.Click("UIRoot/Setting/Language/Content/zh-CN", 30);
            Host.Click("UIRoot/Setting/BackButton");
            Assert.False(Data.MyRecordData.IsMusicOn);
            Assert.Equal(1, Data.MyRecordData.LanguageId);
            Assert.DoesNotContain("Score", Host.Text("Mode2/Condition"));
        }

        [Fact]
        public void TheSceneMapBuysABackgroundWithGoldAndChangesToIt()
        {
            Host.StartGame();
            // 2500 gold less the 2000 price of background 5002 leaves 500.
            Data.Inventory.Add(ItemId.Gold, 2500);
            Open("SceneMap", "SceneMap");
            Host.Click("UIRoot/SceneMap/Select/SceneSelectItem(Clone)#1");
            Host.Click("UIRoot/SceneMap/UseButton", 30);
            Assert.True(Data.ProductData.IsOwned(5002));
            Assert.Equal(500, Data.Inventory.GetNum(ItemId.Gold));
            Assert.True(SceneManager.GetSceneByName("Background2").isLoaded);
        }
    }
}
