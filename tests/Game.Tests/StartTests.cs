using Assets.Code.Core;
using Code.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheStartScreenShowsTheModesAndLocksTheOnesNotYetEarned()
        {
            Host.StartGame();
            // Mode1 is open from the start, so it has no lock condition node.
            Assert.Null(Host.Find("Mode1/Condition"));
            // The lock texts carry the score each mode needs: 2000 for Mode2, 5000 for Mode3.
            Assert.Contains("2000", Host.Find("Mode2/Condition").GetComponent<Text>().text);
            Assert.Contains("5000", Host.Find("Mode3/Condition").GetComponent<Text>().text);
            Assert.Equal("0", Host.Find("UIRoot/TopBar/TopCanvas/CoinText").GetComponent<Text>().text);
            Assert.NotNull(Host.Find("Weapon"));

            // Tapping a locked mode only registers a hit; the start window stays loaded.
            Host.Tap("Mode2");
            Host.Frames(30);
            Assert.Equal(1, Host.Find("Mode2").GetComponent<HittedController>().HitCount);
            Assert.True(Host.WindowLoaded("Start"));
        }

        [Fact]
        public void ADialogOpensAndTheBackKeyClosesIt()
        {
            Host.StartGame();
            var closed = false;
            WindowManager.Instance.OpenWindow("CommonDialog", null, (w, o) => closed = true,
                new CommonDialogContext { Title = "Title", Content = "Sure?", OkText = "OK", CancelText = "No" });
            Host.Frames(10);
            Assert.True(Host.WindowLoaded("CommonDialog"));

            // Escape closes the topmost window and runs its close callback.
            Input.HostKey(KeyCode.Escape);
            Host.Frames(10);
            Assert.True(closed);
            Assert.Null(WindowManager.Instance.GetWindowBy("CommonDialog"));
            Assert.True(Host.WindowLoaded("Start"));
        }

        [Fact]
        public void ChangingTheBackgroundLoadsTheOtherSceneAndRemembersIt()
        {
            Host.StartGame();
            var before = GameSettings.Instance.PlayerSaveData.MyRecordData.CurrentSceneMapName;
            // A fresh save starts on Background1.
            Assert.Equal("Background1", before);
            var next = "Background4";
            BackgroundSceneManager.Instance.ChangeBackground(next);
            Host.Frames(10);
            Assert.True(SceneManager.GetSceneByName(next).isLoaded);
            // The old background scene is unloaded, not just hidden, so its handle is no longer
            // valid.
            Assert.False(SceneManager.GetSceneByName(before).IsValid());
            Assert.Equal(next, GameSettings.Instance.PlayerSaveData.MyRecordData.CurrentSceneMapName);
        }
    }
}
