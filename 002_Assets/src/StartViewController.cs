/*
 * Start menu. Each of the three game-mode buttons' DestroyEvent closes the "Start" window and
 * broadcasts GameLevelStartEvent with the level type. Global bottom-canvas events hide and show
 * SelfCanvas. Each menu action hides SelfCanvas, opens a window, and re-shows the canvas from that
 * window's callback. Start also configures aiming and item generation and runs unlock and count
 * checks on save data. Share captures a screenshot and passes it with localized text to the native
 * share call.
 */
using Assets.Code.Core;
using Code.Core;
using Code.Settings;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Code.TemplateData;
using PathologicalGames;
using Assets.Code.Core.Window;
using Assets.Code.Views.Common;

public class StartViewController : MonoBehaviour {

    public Canvas BottomCanvas;
    public GameObject SelfCanvas;
    public StartGameButton StartGameMode1Button;
    public StartGameButton StartGameMode2Button;
    public StartGameButton StartGameMode3Button;
    public ScreenShotCreator ScreenShot;
    /// <summary>
    /// A single args object is reused for every level start, and Arg0 is overwritten each time.
    /// </summary>
    private GlobalEventArgs _args = new GlobalEventArgs();

	// Use this for initialization
	void Start () {
        
        // Every subscription made here is removed in OnDestroy.
        StartGameMode1Button.DestroyEvent += this.OnGameStart;
        StartGameMode2Button.DestroyEvent += this.OnGameStart;
        StartGameMode3Button.DestroyEvent += this.OnGameStart;
        GlobalNofitier.Instance.OnEvent += this.HandleGlobalEvent;
        HintController.Instance.Target = StartGameMode1Button.transform;

        
        // Despawned pool objects are cleared only when the game is not in the Running state.
        if (GameController.Instance.State != GameState.Running)
        {
            foreach (var pool in PoolManager.Pools)
            {
                pool.Value.ClearAllDespawns();
            }
        }

        ItemGenerator.Instance.ItemGenerateZ = 7;
        GameConfig.Instance.AimMethod = GameConfig.AimMethodType.RayCastOnAutoPlane;
        BottomCanvas.worldCamera = Camera.main;
        GameConfig.Instance.SphereCastRadius = 0.1f;
        // These unlock and count checks run every time this view starts.
        GameSettings.Instance.PlayerSaveData.MySkillData.CheckUnlockConditions();
        GameSettings.Instance.PlayerSaveData.ProductData.RecalculateCounts();
        TemplateDataManager.SkillPackGetLevelDataManager.CheckUnlockConditions();
    }

    private void HandleGlobalEvent(GlobalEvent arg1, GlobalEventArgs arg2)
    {
        if (arg1 == GlobalEvent.UIBottomCanvasHideEvent)
        {
            this.SelfCanvas.SetActive(false);
        }
        else if (arg1 == GlobalEvent.UIBottomCanvasShowEvent)
        {
            this.SelfCanvas.SetActive(true);
        }
    }

    void OnDestroy()
    {
        StartGameMode1Button.DestroyEvent -= this.OnGameStart;
        StartGameMode2Button.DestroyEvent -= this.OnGameStart;
        StartGameMode3Button.DestroyEvent -= this.OnGameStart;
        GlobalNofitier.Instance.OnEvent -= this.HandleGlobalEvent;
    }

    public void OnDailyTask()
    {
        SelfCanvas.SetActive(false);
        WindowManager.Instance.OpenWindow("DailyTask",null, (arg1, arg2) =>
        {
            this.SelfCanvas.SetActive(true);
        });
    }

    public void OnAchievement()
    {
        SelfCanvas.SetActive(false);
        WindowManager.Instance.OpenWindow("Achievement", null, (arg1, arg2) =>
        {
            this.SelfCanvas.SetActive(true);
        });
    }

    public void OnRank()
    {
        SelfCanvas.SetActive(false);
        WindowManager.Instance.OpenWindow("RankWindow", null, (arg1, arg2) =>
        {
            this.SelfCanvas.SetActive(true);
        });
    }

    private void OnGameStart(PlayLevelType levelType)
    {
        WindowManager.Instance.CloseWindow("Start");
        // Arg0 carries the level type as an int for event listeners.
        this._args.Arg0 = (int)levelType;
        GlobalNofitier.Instance.Send(GlobalEvent.GameLevelStartEvent, this._args);
    }

    public void OnDaysReward()
    {
        SelfCanvas.SetActive(false);
        WindowManager.Instance.OpenWindow("7DaysReward", null, (arg1, arg2) =>
        {
            this.SelfCanvas.SetActive(true);
        });
    }


    public void OnSetting()
    {
        SelfCanvas.SetActive(false);
        WindowManager.Instance.OpenWindow("Setting", null, (arg1, arg2) =>
        {
            this.SelfCanvas.SetActive(true);
        });
    }

    public void OnSkills()
    {
        SelfCanvas.SetActive(false);
        WindowManager.Instance.OpenWindow("SkillCollection", null, (arg1, arg2) =>
        {
            this.SelfCanvas.SetActive(true);
        });
    }

    public void OnShare()
    {
        // The waiting window opens before the capture begins.
        WindowManager.Instance.OpenWindow("Waiting", null, null);
        Umeng.Analytics.Event("clk_share", "StartView");
        StartCoroutine(this.DoShare());
    }

    private IEnumerator DoShare()
    {
        this.ScreenShot.ShotCamera = Camera.main;
        // The capture coroutine finishes before the preview image is hidden and the text is built.
        yield return this.ScreenShot.TakePicture(true);
        ScreenShot.Image.gameObject.SetActive(false);

        // The localized share text is a format string whose {0} receives GameSettings.ShortUrl.
        var content = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("Share_Content_Home"), GameSettings.ShortUrl);
        Logger.Log(content);
        // The `as` cast gives null when the captured texture is not a Texture2D.
        yield return NativeShare.Instance.ShareScreenshotWithImage("Guns!Guns!", content, this.ScreenShot.Image.texture as Texture2D);
    }
}
