using System.Linq;
using Assets.Code.Models;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The three modes, started from the start screen and played by touches.</summary>
    public class BattleTests
    {
        private static PlayerModel Player
        {
            get { return GameController.Instance.ViewWrapper.MyGameModel.PlayerModel; }
        }

        /// <summary>
        /// Taps the mode's button by name, then runs frames until the game state is Running,
        /// failing with the mode named.
        /// </summary>
        private static void Play(string mode)
        {
            Host.Tap(mode);
            Host.FramesUntil(() => GameController.Instance.State == GameState.Running, mode + " did not start");
        }

        /// <summary>
        /// Items tapped so far. Flying passes them over until KeepShooting clears the set on a
        /// frame when nothing else flies.
        /// </summary>
        private static readonly System.Collections.Generic.HashSet<HittedController> Shot = new System.Collections.Generic.HashSet<HittedController>();

        /// <summary>An item of the kind in the air, high enough to be shot, not shot at yet.</summary>
        private static HittedController Flying(HitItemTemplate.HitItemType type)
        {
            return Flying(t => t.Type == type);
        }

        /// <summary>
        /// The first item with template data, not destroyed and not shot, above y = 2 and below the
        /// top of the screen, so a tap can reach it. Gives null when none fits.
        /// </summary>
        private static HittedController Flying(System.Func<HitItemTemplate, bool> kind)
        {
            return Object.FindObjectsOfType<HittedController>().FirstOrDefault(h => h.TemplateData != null && kind(h.TemplateData)
                && !h.IsDestroy && !Shot.Contains(h) && h.transform.position.y > 2f && Camera.main.WorldToScreenPoint(h.transform.position).y < Screen.height);
        }

        private static void ShootAt(HittedController item)
        {
            // Marked before the tap, so a miss is not tried again every frame until the set is
            // cleared.
            Shot.Add(item);
            Host.Tap(item.gameObject);
        }

        /// <summary>Shoots every normal item that flies, again if missed (picking a skill when a skill pack was hit), until the condition holds.</summary>
        private static void KeepShooting(System.Func<bool> condition, string what)
        {
            // A hit skill pack opens the skill choice, and play goes on only after its OK button
            // is clicked.
            Host.FramesUntil(() =>
            {
                if (Host.Find("UIRoot/SkillSelectUI/BackgroundPanel/OkButton") != null) Host.Click("UIRoot/SkillSelectUI/BackgroundPanel/OkButton", 120);
                var item = Flying(HitItemTemplate.HitItemType.Normal);
                if (item != null) ShootAt(item);
                else Shot.Clear(); // the items missed are shot at again
                // Checked after each frame's shot, so the loop stops in the frame the condition
                // first holds.
                return condition();
            }, what);
        }

        private static string UnlockAllModes()
        {
            // Starts once to get the saved state, raises ClassicAccumulateScore to 6000 and saves
            // it. It then starts again from that state so the game reads the raised value, and
            // returns the state for later restarts.
            var persistent = Host.StartGame();
            GameSettings.Instance.PlayerSaveData.MyRecordData.ClassicAccumulateScore = 6000;
            GameSettings.Save();
            return Host.StartGame(persistent);
        }

        [Fact]
        public void AModeOneGameScoresTheItemsShotAndEndsWithTheResult()
        {
            // The state is kept so the game can be restarted at the end to check what was saved.
            var persistent = Host.StartGame();
            Play("Mode1");
            HittedController item = null;
            // Assigned inside the lambda so the item found is kept for the shot.
            Host.FramesUntil(() => (item = Flying(HitItemTemplate.HitItemType.Normal)) != null, "no item was launched");
            ShootAt(item);
            Host.FramesUntil(() => Player.Score > 0, "the shot item did not score");
            Assert.True(item.IsDestroy);
            var inventory = GameSettings.Instance.PlayerSaveData.Inventory;
            // Combos earn coins, so shooting goes on until the inventory holds some gold.
            KeepShooting(() => inventory.GetNum(ItemId.Gold) > 0, "combos earned no coins");

            // Once shooting stops, items fly on unshot and must cost HP.
            var hp = Player.CurrentHp;
            Host.FramesUntil(() => Player.CurrentHp < hp, "missed items cost no HP");
            Host.FramesUntil(() =>
            {
                // The reborn offer is declined so the game goes on to a result. Either the tips
                // canvas or the new score canvas ends the wait.
                if (Host.Find("UIRoot/BattleUI/RebornCanvas") != null) Host.Click("UIRoot/BattleUI/RebornCanvas/CancelButton");
                return Host.Find("UIRoot/BattleUI/TipsCanvas") != null || Host.Find("UIRoot/BattleUI/NewScoreCanvas") != null;
            }, "no result at 0 HP");
            // For 300 more frames after the result, no item may be launched and the score may not
            // change.
            var score = (int)Player.Score;
            Host.Frames(300);
            Assert.DoesNotContain(Object.FindObjectsOfType<HittedController>(), h => h.TemplateData != null);
            Assert.Equal(score, (int)Player.Score);
            // This is the first game played from the kept state, so its score is the highest.
            Assert.Equal(score, GameSettings.Instance.PlayerSaveData.MyRecordData.HighestScore);
            var coins = inventory.GetNum(ItemId.Gold);

            // Restarting from the kept state checks that the coins and the play count were saved,
            // not only held in memory.
            Host.StartGame(persistent);
            Assert.Equal(coins, GameSettings.Instance.PlayerSaveData.Inventory.GetNum(ItemId.Gold));
            Assert.Equal(1, GameSettings.Instance.PlayerSaveData.MyRecordData.GamePlayCount);
        }

        [Fact]
        public void AMagicLampDropsGunPiecesThatFlyIntoTheInventory()
        {
            Host.StartGame();
            Play("Mode1");
            // Adds item 140, the lamp the failure message names, so one is launched without
            // waiting for chance.
            ItemGenerator.Instance.AddAdditionalItem(140, 1);
            HittedController lamp = null;
            Host.FramesUntil(() => (lamp = Flying(t => t.Id == 140)) != null, "no lamp was launched");
            ShootAt(lamp);
            Host.FramesUntil(() => GameSettings.Instance.PlayerSaveData.Inventory.GetNum(10) == 2, "no gun pieces came");
        }

        [Fact]
        public void PauseStopsTimeAndResumeCountsDownBackIntoTheGame()
        {
            Host.StartGame();
            Play("Mode1");
            Host.Click("UIRoot/BattleCanvas/StartPanel/PauseButton");
            Assert.Equal(GameState.Pause, GameController.Instance.State);
            Assert.Equal(0f, Time.timeScale);
            // Resume does not go straight back to Running. The state stays Pause at first and
            // turns Running with timeScale 1 within 100 frames.
            Host.Click("UIRoot/BattleUI/PauseCanvas/ResumeButton");
            Assert.Equal(GameState.Pause, GameController.Instance.State);
            Host.Frames(100);
            Assert.Equal(GameState.Running, GameController.Instance.State);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheTimeModeEndsWhenItsTimeRunsOut()
        {
            UnlockAllModes();
            Play("Mode2");
            // The timer must change within 60 frames and read 00:00 after 2850 more.
            var start = Host.Text("UIRoot/BattleCanvas/StartPanel/TimePanel/TimeText");
            Host.Frames(60);
            Assert.NotEqual(start, Host.Text("UIRoot/BattleCanvas/StartPanel/TimePanel/TimeText"));
            Host.Frames(30 * 95);
            Assert.Equal("00:00", Host.Text("UIRoot/BattleCanvas/StartPanel/TimePanel/TimeText"));
            Host.FramesUntil(() => Host.Find("UIRoot/BattleUI/NewScoreCanvas/ModeText") != null || Host.Find("UIRoot/BattleUI/TipsCanvas/ModeText") != null,
                "the time mode did not end");
            // Debug output is captured so the double-coin click can be checked not to log a null
            // button. The button is clicked on whichever result canvas is shown.
            var log = new System.IO.StringWriter();
            Debug.Output = log;
            Host.Click((Host.Find("UIRoot/BattleUI/NewScoreCanvas") != null ? "UIRoot/BattleUI/NewScoreCanvas" : "UIRoot/BattleUI/TipsCanvas") + "/DoubleCoinButton");
            Assert.DoesNotContain("Extra button is null", log.ToString());
        }

        [Fact]
        public void ASkeetStageWithNoHitsFails()
        {
            UnlockAllModes();
            Play("Mode3");
            // The finish title is waited for until it has text, not only until it exists.
            Host.FramesUntil(() => Host.Find("UIRoot/BattleCanvas/FinishPanel/FinishTitleText") != null
                && Host.Text("UIRoot/BattleCanvas/FinishPanel/FinishTitleText") != "", "the stage did not finish");
            Assert.Equal("Stage Failed", Host.Text("UIRoot/BattleCanvas/FinishPanel/FinishTitleText"));
        }
    
        [Fact]
        public void APlayerWhoScoredIsOfferedOneRebornAGame()
        {
            Host.StartGame();
            Play("Mode1");
            // The player must score before a death, since the test is about a player who scored.
            KeepShooting(() => Player.Score > 60, "no score");
            Host.FramesUntil(() => Host.Find("UIRoot/BattleUI/RebornCanvas") != null, "no reborn offered");
            // an ice slow time that runs out while the game waits to go on after the reborn keeps it still
            GameController.Instance.ChangeTimeScale(0.5f, 2f, Assets.Code.Models.TimeScaleType.All);
            Host.Click("UIRoot/BattleUI/RebornCanvas/RebornWithAdsButton", 1);
            Host.FramesUntil(() => GameController.Instance.State == GameState.Reborn, "no reborn");
            // After 75 frames time is still stopped. After 150 frames the game runs again with
            // full HP.
            Host.Frames(75);
            Assert.Equal(0f, Time.timeScale);
            Host.Frames(75);
            Assert.Equal(GameState.Running, GameController.Instance.State);
            Assert.Equal(Player.MaxHp, Player.CurrentHp);

            Host.FramesUntil(() => Host.Find("UIRoot/BattleUI/TipsCanvas") != null || Host.Find("UIRoot/BattleUI/NewScoreCanvas") != null,
                "no result after the second death");
            // A second death must lead to a result with no second reborn offer.
            Assert.Null(Host.Find("UIRoot/BattleUI/RebornCanvas"));
        }
    
        [Fact]
        public void FeverStartsAfterTheNeededCombosAndEndsAfterItsTime()
        {
            Host.StartGame();
            Play("Mode1");
            var fever = LevelController.Instance.FeverModel;
            // One combo short of the needed count leaves fever off, the next combo turns it on,
            // and it must then end by itself.
            fever.AddCombo(fever.FeverNeedComboCount - 1);
            Assert.Equal(FeverModel.FeverState.Normal, fever.State);
            fever.AddCombo(1);
            Assert.Equal(FeverModel.FeverState.Fever, fever.State);
            Host.FramesUntil(() => fever.State == FeverModel.FeverState.Normal, "fever did not end");
        }

        [Fact]
        public void ASkillPackLetsThePlayerPickASkillThatShowsInTheSkillIcons()
        {
            Host.StartGame();
            Play("Mode1");
            Player.AddExp(Player.CurrentLevelData.Exp);
            Host.FramesUntil(() =>
            {
                // The pack is found by id 207 directly, not through Flying, so the Shot set
                // neither hides it nor records it.
                var pack = Object.FindObjectsOfType<HittedController>().FirstOrDefault(h => h.TemplateData != null && h.TemplateData.Id == 207
                    && !h.IsDestroy && h.transform.position.y > 2f);
                if (pack != null) Host.Tap(pack.gameObject);
                return Host.WindowLoaded("SkillSelectUI");
            }, "no skill pack to shoot, or the skill choice did not open");
            Host.Frames(30);
            // The skill choice pauses the game. OK resumes play and puts an icon in the skill
            // panel.
            Assert.Equal(GameState.Pause, GameController.Instance.State);
            Host.Click("UIRoot/SkillSelectUI/BackgroundPanel/OkButton", 150);
            Assert.Equal(GameState.Running, GameController.Instance.State);
            Assert.NotNull(Host.Find("UIRoot/BattleCanvas/StartPanel/SkillPanel/SkillIcon(Clone)"));
        }
    }
}
