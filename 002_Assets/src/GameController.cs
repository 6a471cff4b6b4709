using System;
using System.Collections.Generic;
using Assets.Code.Core;
using Assets.Code.Core.Window;
using Assets.Code.Models;
using Assets.Code.Views.Battle;
using Code.Settings;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A game goes Idle, Prepare, Start, Running, with Pause and Reborn in between, then Finishing and
/// Finish. Prepare is entered only from Idle or Finish.
/// </summary>
public enum GameState
{
    Idle,
    Prepare,
    Start,
    Running,
    Pause,
    Reborn,
    Finishing,
    Finish,
}

/// <summary>
/// The game's hub in scene Game: opens the start screen and the battle of the chosen mode,
/// follows the game's state, handles the back key and the time scale.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController Instance { get; private set; }

    public GameViewWrapper ViewWrapper;

    public GameViewController MyGameViewer
    {
        get { return ViewWrapper == null ? null : ViewWrapper.MyViewController; }
    }

    public event Action<GameState> OnGameStateChanged;

    private GameState _state = GameState.Idle;
    public GameState State
    {
        get { return _state; }
        private set
        {
            // Setting the same state again raises no event.
            if (_state == value)
            {
                return;
            }
            _state = value;
            if (OnGameStateChanged != null)
            {
                OnGameStateChanged(_state);
            }
        }
    }

    public PlayLevelType LevelType { get; private set; }

    public Queue<int> NewWeaponId = new Queue<int>();

    public List<GameObject> ThrowedWeapons = new List<GameObject>();

    /// <summary>
    /// The battle's own back action (pause), used when no window has one.
    /// </summary>
    public Action BackButtonHook;

    private readonly List<Action> _backActions = new List<Action>();
    private readonly Queue<Action> _gameThreadActions = new Queue<Action>();

    public TimeScaleType TimeScaleType { get; private set; }
    private float _slowTimeLeft;
    private float _scaleBeforePause = 1f;

    private bool _reborn;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GlobalNofitier.Instance.OnEvent += OnGlobalEvent;
        WindowManager.Instance.WindowOpened += OnWindowOpened;
        BackgroundSceneManager.Instance.Init();
        SettingViewController.LoadSetting();
        WindowManager.Instance.OpenWindow("Start");
    }

    void OnDestroy()
    {
        GlobalNofitier.Instance.OnEvent -= OnGlobalEvent;
        if (WindowManager.Instance != null)
        {
            WindowManager.Instance.WindowOpened -= OnWindowOpened;
        }
    }

    private string BattleWindowName
    {
        // For example, level type 0 opens BattleMode1 and 1 opens BattleMode2.
        get { return "BattleMode" + ((int)LevelType + 1); }
    }

    private void OnWindowOpened(Window window)
    {
        if (window.WindowId == "Start")
        {
            HitButtonController.SetCanHit(true);
        }
    }

    private void OnGlobalEvent(GlobalEvent eventId, GlobalEventArgs args)
    {
        switch (eventId)
        {
            case GlobalEvent.GameLevelStartEvent:
                LevelType = (PlayLevelType)args.Arg0;
                _reborn = false;
                // GameRestart runs in the open callback, once the battle window exists.
                WindowManager.Instance.OpenWindow(BattleWindowName, window => MyGameViewer.GameRestart());
                break;
            case GlobalEvent.GameReadyEvent:
                if (State == GameState.Idle || State == GameState.Finish)
                {
                    State = GameState.Prepare;
                }
                break;
            case GlobalEvent.GameStartEvent:
                // the first start comes when the view is ready (Prepare); a restart (resumed first) sets it up again
                if (State != GameState.Prepare)
                {
                    MyGameViewer.GameRestart();
                }
                RemoveThrowedWeapons();
                _reborn = false;
                // Start is entered and left at once, so listeners see Start and then Running.
                State = GameState.Start;
                State = GameState.Running;
                break;
            case GlobalEvent.GamePauseUIEvent:
                GlobalNofitier.Instance.Send(GlobalEvent.GamePauseEvent);
                WindowManager.Instance.OpenWindow("BattleUI", null, null, new BattleUIContext {Type = BattleUIType.PauseType});
                break;
            case GlobalEvent.GamePauseEvent:
                // The scale is kept only on the first pause. Otherwise a second pause event would
                // store 0, and resume would leave the game frozen.
                if (State != GameState.Pause)
                {
                    _scaleBeforePause = Time.timeScale;
                }
                Time.timeScale = 0f;
                // A pause during Reborn stops time but keeps the state Reborn.
                if (State != GameState.Reborn)
                {
                    State = GameState.Pause;
                }
                break;
            case GlobalEvent.GameResumeEvent:
                // Restores the scale from before the pause, e.g. a slow-time 0.3 that is still
                // running.
                Time.timeScale = _scaleBeforePause;
                State = GameState.Running;
                break;
            case GlobalEvent.GameRebornEvent:
                State = GameState.Reborn;
                MyGameViewer.GameReborn();
                break;
            case GlobalEvent.GameFinishingEvent:
                State = GameState.Finishing;
                break;
            case GlobalEvent.GameFinishEvent:
                RemoveThrowedWeapons();
                // Cancels any slow time first. CancelSlowTime leaves the scale alone in Pause or
                // Reborn, so 1 is then forced.
                CancelSlowTime(TimeScaleType.All);
                Time.timeScale = 1f;
                State = GameState.Finish;
                MyGameViewer.GameFinishReset();
                WindowManager.Instance.CloseWindow(BattleWindowName);
                WindowManager.Instance.OpenWindow("Start", null, null, null, LoadSceneMode.Additive);
                if (args.Arg0 == 1)
                {
                    WindowManager.Instance.OpenWindow("Weapon");
                }
                break;
        }
    }

    /// <summary>
    /// The guns thrown away in a game (GunViewController.ThrowGunAway, also a temporary gun at a restart) go when
    /// the game is left or the next one starts.
    /// </summary>
    private void RemoveThrowedWeapons()
    {
        foreach (var weapon in ThrowedWeapons)
        {
            Destroy(weapon);
        }
        ThrowedWeapons.Clear();
    }

    public void RegisterBackButton(Action action)
    {
        // Removed first, so registering again moves the action to the top instead of adding it
        // twice.
        _backActions.Remove(action);
        _backActions.Add(action);
    }

    public void UnRegisterBackButton(Action action)
    {
        _backActions.Remove(action);
    }

    /// <summary>
    /// The back key runs the newest registered back action, else the battle's hook, else tells the windows.
    /// </summary>
    private void OnBackKey()
    {
        if (_backActions.Count > 0)
        {
            // Only the newest action runs; the earlier ones wait until it is unregistered.
            _backActions[_backActions.Count - 1]();
        }
        else if (BackButtonHook != null)
        {
            BackButtonHook();
        }
        else
        {
            GlobalNofitier.Instance.Send(GlobalEvent.UIBackAction);
        }
    }

    /// <summary>
    /// Runs an action on the game's own loop (SDK callbacks may come from other threads).
    /// </summary>
    public void RunInGameThread(Action action)
    {
        // Locked because callers may be on other threads; Update takes the actions out under the
        // same lock.
        lock (_gameThreadActions)
        {
            _gameThreadActions.Enqueue(action);
        }
    }

    /// <summary>
    /// Slows (or speeds) time for some real seconds.
    /// </summary>
    public void ChangeTimeScale(float scale, float seconds, TimeScaleType type)
    {
        // Replaces any slow time already running and restarts its countdown.
        Time.timeScale = scale;
        TimeScaleType = type;
        _slowTimeLeft = seconds;
        if (MyGameViewer != null)
        {
            MyGameViewer.StartTimeScale();
        }
    }

    public void CancelSlowTime(TimeScaleType type)
    {
        // Cancels only when the active type shares a flag with type; otherwise another effect's
        // slow time is left running.
        if (TimeScaleType == TimeScaleType.None || (TimeScaleType & type) == 0)
        {
            return;
        }
        TimeScaleType = TimeScaleType.None;
        _slowTimeLeft = 0f;
        // While paused or in Reborn, time must stay 0, so the scale is not touched.
        if (State != GameState.Pause && State != GameState.Reborn)
        {
            Time.timeScale = 1f;
        }
        if (MyGameViewer != null)
        {
            MyGameViewer.StopTimeScale();
        }
    }

    /// <summary>
    /// Whether the player has been reborn in this game (a player may be reborn once a game).
    /// </summary>
    public bool CheckRebornStatus()
    {
        return _reborn;
    }

    public void SetRebornStatus()
    {
        _reborn = true;
    }

    /// <summary>
    /// The extra coins a video on the result screen gives: as many as the game earned.
    /// </summary>
    public int GetExtraEarnedCoin()
    {
        return ViewWrapper.MyGameModel.PlayerModel.EarnedCoin;
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (_gameThreadActions)
            {
                if (_gameThreadActions.Count == 0)
                {
                    break;
                }
                action = _gameThreadActions.Dequeue();
            }
            // The action runs outside the lock, so other threads can queue without waiting.
            // Actions it queues run in this same loop.
            action();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnBackKey();
        }

        if (TimeScaleType != TimeScaleType.None && State != GameState.Pause && State != GameState.Reborn)
        {
            // Counts real seconds: a 0.2 scale for 2 seconds lasts 2 seconds of wall time, and the
            // countdown stops during Pause and Reborn.
            _slowTimeLeft -= Time.unscaledDeltaTime;
            if (_slowTimeLeft <= 0f)
            {
                CancelSlowTime(TimeScaleType);
            }
        }
    }
}
