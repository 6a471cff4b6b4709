using System;
using System.Linq;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Models.Task;
using Code.Settings;
using Code.Settings.PlayerData;
using Xunit;

namespace Game.Tests
{
    public class TaskTests
    {
        /// <summary>
        /// Drives only the first entry of the task's condition list, sending its event Num times.
        /// </summary>
        private static void SendUntilDone(Task task)
        {
            var condition = SimpleItemNum.ParseSimpleItemList(task.TemplateData.ConditionValue)[0];
            for (var i = 0; i < condition.Num; i++)
            {
                // Each event carries Arg0 one below the condition's ItemId, the form the task
                // matches on.
                GlobalNofitier.Instance.Send((GlobalEvent)task.TemplateData.ConditionType, new GlobalEventArgs { Arg0 = condition.ItemId - 1 });
            }
        }

        [Fact]
        public void ADailyTaskCountsItsEventsAndPaysItsPrizeOnce()
        {
            Host.StartGame();
            var data = GameSettings.Instance.PlayerSaveData;
            var task = data.MyDailyTaskManager.TaskDictionary.Values.First();
            Assert.Equal(TaskState.TaskRunning, task.State);

            SendUntilDone(task);
            Assert.Equal(task.Condition.MaxValue, task.Condition.Counter);
            Assert.Equal(TaskState.TaskGetPrize, task.State);

            var gold = data.Inventory.GetNum(ItemId.Gold);
            task.SendPrize(Host.Find("Mode1"));
            // The second call must not pay again: gold rises by exactly one prize and the task
            // ends in TaskFinish.
            task.SendPrize(Host.Find("Mode1"));
            Assert.Equal(gold + task.TemplateData.Prize[0].Num, data.Inventory.GetNum(ItemId.Gold));
            Assert.Equal(TaskState.TaskFinish, task.State);
        }

        [Fact]
        public void AnInOneGameTaskCountsFromZeroInEachGame()
        {
            Host.StartGame();
            var inOneArcadeGame = Code.TemplateData.TemplateDataManager.TaskInfoTemplateManager.GetByTaskId(6);
            var task = GameSettings.Instance.PlayerSaveData.MyDailyTaskManager.AddTask(inOneArcadeGame, true);
            Host.Tap("Mode1");
            Host.FramesUntil(() => GameController.Instance.State == GameState.Running, "mode 1 did not start");
            // The event counts only once the game is running, so the test waits for that state
            // first.
            GlobalNofitier.Instance.Send(GlobalEvent.DailyArcadeCombo5Event, new GlobalEventArgs { Arg0 = (int)PlayLevelType.TimeLevel });
            Assert.Equal(1, task.Condition.Counter);

            // Restarting from the pause menu starts a new game, which resets an in-one-game
            // counter to zero.
            Host.Click("UIRoot/BattleCanvas/StartPanel/PauseButton");
            Host.Click("UIRoot/BattleUI/PauseCanvas/RestartButton");
            Assert.Equal(0, task.Condition.Counter);
        }

        [Fact]
        public void TheOneBloodTimeIsCountedOncePerSecond()
        {
            Host.StartGame();
            Host.Tap("Mode1");
            Host.FramesUntil(() => GameController.Instance.State == GameState.Running, "mode 1 did not start");
            var seconds = 0;
            // Subscribed after the game is running, so only one-blood ticks from this game are
            // counted.
            GlobalNofitier.Instance.OnEvent += (e, args) => seconds += e == GlobalEvent.DailyClassicOneBloodTimeEvent ? 1 : 0;
            var player = GameController.Instance.ViewWrapper.MyGameModel.PlayerModel;
            // Leaving exactly 1 HP starts the one-blood timer; the assert expects 100 host frames
            // to span three whole seconds.
            player.Damage(player.CurrentHp - 1);
            Host.Frames(100);
            Assert.Equal(3, seconds);
        }

        [Fact]
        public void AnAchievementIsReachedByItsEventAndRecorded()
        {
            Host.StartGame();
            var data = GameSettings.Instance.PlayerSaveData;
            var achievement = data.MyAchievemntManager.GetTaskByAchieveId(2);
            // Achievement 2 counts a DestroyCountEvent; an unrelated event must leave its counter
            // unchanged.
            GlobalNofitier.Instance.Send(GlobalEvent.DestroyCountEvent, new GlobalEventArgs { Arg0 = 101 });
            Assert.Equal(1, achievement.Condition.Counter);
            GlobalNofitier.Instance.Send(GlobalEvent.DailyComboEvent, new GlobalEventArgs { Arg0 = 0 });
            Assert.Equal(1, achievement.Condition.Counter);

            // Tapping the logo reaches achievement 1, which must also be written to the record
            // data.
            Host.Tap("Logo");
            Host.Frames(30);
            Assert.Equal(TaskState.TaskGetPrize, data.MyAchievemntManager.GetTaskByAchieveId(1).State);
            Assert.True(data.MyRecordData.AchievementData.ContainsKey(1));
        }

        [Fact]
        public void ANewDayRefreshesTheDailyTasksAndTheLoginGift()
        {
            Host.StartGame();
            var data = GameSettings.Instance.PlayerSaveData;
            var task = data.MyDailyTaskManager.TaskDictionary.Values.First();
            SendUntilDone(task);
            Assert.Equal(TaskState.TaskGetPrize, task.State);
            // The return value is discarded; each login-gift test makes this call before the first
            // ReceiveToday.
            data.LoginGiftData.CanReceiveToday(DateTime.Now);
            data.LoginGiftData.ReceiveToday(DateTime.Now);
            Assert.False(data.LoginGiftData.CanReceiveToday(DateTime.Now));

            // Backdating the stored refresh time by one day makes CheckRefreshDate treat now as a
            // new day.
            data.MyRefreshDateData.AccessDateDict[RefreshDateType.DailyTaskDateType].RefreshDateTime = DateTime.Now.AddDays(-1);
            data.MyRefreshDateData.CheckRefreshDate(RefreshDateType.DailyTaskDateType);
            // The refresh refills the full set of daily tasks, all running again, replacing the
            // finished one.
            Assert.Equal(data.MyDailyTaskManager.DailyTaskNum, data.MyDailyTaskManager.TaskDictionary.Count);
            Assert.All(data.MyDailyTaskManager.TaskDictionary.Values, t => Assert.Equal(TaskState.TaskRunning, t.State));
            Assert.True(data.LoginGiftData.CanReceiveToday(DateTime.Now.AddDays(1)));
        }

        [Fact]
        public void TheSeventhLoginGiftEndsTheChain()
        {
            Host.StartGame();
            var gifts = GameSettings.Instance.PlayerSaveData.LoginGiftData;
            gifts.CanReceiveToday(DateTime.Now);
            var day = DateTime.Now;
            // One gift per following day; after the seventh, NextId is -1 and no later day can
            // receive.
            for (var i = 0; i < 7; i++)
            {
                day = day.AddDays(1);
                Assert.True(gifts.CanReceiveToday(day));
                gifts.ReceiveToday(day);
            }
            Assert.Equal(-1, gifts.NextId);
            Assert.False(gifts.CanReceiveToday(day.AddDays(1)));
        }
    }
}
