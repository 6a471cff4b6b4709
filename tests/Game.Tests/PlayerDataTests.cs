using System.IO;
using System.Linq;
using Assets.Code.Utils;
using Code.Settings;
using Code.Settings.PlayerData;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerDataTests
    {
        [Fact]
        public void ProgressSurvivesARestart()
        {
            var persistent = Host.Boot("SplashWindow");
            Host.Frames(1); // the splash loads the settings and the save
            // A new save file is written during the first splash frame.
            Assert.True(File.Exists(FileHelper.CombinePersistPath(GameSettings.SaveFileName)));
            var data = GameSettings.Instance.PlayerSaveData;
            // A new save starts with gun 1001 equipped.
            Assert.Equal(1001, data.EquipmentData.Weapon1.ItemId);

            data.Inventory.Add(ItemId.Gold, 1000);
            Assert.True(data.PlayerAttributeLevelData.UpgradeLevel(PlayerAttribute.Hp));
            Assert.True(data.ProductData.BuyItem(1002));
            data.EquipmentData.EquipSlot(data.EquipmentData.Weapon1, 1002);
            // The frame after each change gives the game its chance to save while it runs.
            Host.Frames(1);
            data.MyRecordData.HighestScore = 1234;
            Host.Frames(1);
            // saved as the game runs
            Assert.Equal(1234, (int)JObject.Parse(FileHelper.ReadFileInPersistentOrDefault(GameSettings.SaveFileName, true))["MyRecordData"]["HighestScore"]);
            // a change that marks nothing (a redrawn daily task list) is saved when the game closes
            data.MyDailyTaskManager.ForceRefresh();
            // The task keys are read before quitting so they can be compared after the restart.
            var tasks = data.MyDailyTaskManager.TaskDictionary.Keys.ToArray();
            Engine.Quit();

            Host.Boot("SplashWindow", persistent);
            // The save is loaded directly here instead of running the splash.
            GameSettings.Load();
            data = GameSettings.Instance.PlayerSaveData;
            Assert.Equal(tasks, data.MyDailyTaskManager.TaskDictionary.Keys);
            // The 1000 given, less the two spends of 100 and 500, leaves 400.
            Assert.Equal(1000 - 100 - 500, data.Inventory.GetNum(ItemId.Gold));
            Assert.Equal(1, data.PlayerAttributeLevelData.GetAttributeLevel(PlayerAttribute.Hp));
            Assert.True(data.ProductData.IsOwned(1002));
            Assert.Equal(1002, data.EquipmentData.Weapon1.ItemId);
            Assert.Equal(1234, data.MyRecordData.HighestScore);
        }

        [Fact]
        public void ASaveTheGameCannotFullyReadStillLoads()
        {
            // a saved daily task whose template is gone
            var persistent = Host.Boot("SplashWindow");
            GameSettings.Load();
            var tasks = GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.TaskDictionary;
            // The entry is added under key 999 with a copy of a real task's value.
            tasks.Add(999, tasks.Values.First());
            Engine.Quit();
            Host.Boot("SplashWindow", persistent);
            GameSettings.Load();
            // The entry under 999 does not come back, and the other 4 tasks load.
            Assert.Equal(4, GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.TaskDictionary.Count);

            // the save and its backup both broken: the game starts on a new save
            File.WriteAllText(FileHelper.CombinePersistPath(GameSettings.SaveFileName), "broken");
            // The backup is broken too, so there is nothing left to fall back on.
            File.WriteAllText(FileHelper.CombinePersistPath(GameSettings.SaveFileName + "_backup"), "broken");
            Host.StartGame(persistent);
            Assert.Equal(4, GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.TaskDictionary.Count);
        }

        [Fact]
        public void TheSaveFileIsEncryptedAndReadBack()
        {
            Host.Boot("SplashWindow");
            GameSettings.Load();
            var raw = File.ReadAllText(FileHelper.CombinePersistPath(GameSettings.SaveFileName));
            // The raw file holds no JSON key names, so it is not stored as plain text.
            Assert.DoesNotContain("MyRecordData", raw);
            // Passing true reads the file back decoded, and the keys are found again.
            var json = JObject.Parse(FileHelper.ReadFileInPersistentOrDefault(GameSettings.SaveFileName, true));
            Assert.NotNull(json["MyRecordData"]);
        }
    }
}
