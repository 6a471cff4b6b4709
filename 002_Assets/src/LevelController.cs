using System;
using Assets.Code.Core;
using Assets.Code.Models;
using Code.Models;
using Code.Settings;
using UnityEngine;

/// <summary>
/// The battle scene's level: makes the level model of its mode, follows the game's state and the item events,
/// and runs the model each frame. Its object comes after the game view in the scene (the model's Init needs the view).
/// </summary>
public class LevelController : MonoBehaviour
{
    public static LevelController Instance { get; private set; }

    public PlayLevelType LevelType { get; private set; }

    public event Action<LevelController> OnLevelDataChanged;

    private NormalLevelModel _currentLevel;
    private bool _isPlaying;

    public NormalLevelModel CurrentLevel
    {
        get { return _currentLevel; }
    }

    public FeverModel FeverModel
    {
        get { return _currentLevel.FeverModel; }
    }

    public virtual void Awake()
    {
        Instance = this;
        LevelType = GameController.Instance.LevelType;
        _currentLevel = CreateLevelModel();
        _currentLevel.Init();
        _currentLevel.OnDataChanged += InvokeLevelDataChangeEvent;
    }

    private NormalLevelModel CreateLevelModel()
    {
        switch (LevelType)
        {
            case PlayLevelType.TimeLevel:
                return new TimeLevelModel();
            case PlayLevelType.SkeetLevel:
                return new SkeetLevelModel();
            default:
                return new NormalLevelModel();
        }
    }

    public virtual void Start()
    {
        GameController.Instance.OnGameStateChanged += OnGameStateChanged;
        GlobalNofitier.Instance.OnEvent += OnGlobalEvent;
        GameSettings.Instance.PlayerSaveData.ItemCollectionData.OnItemAdd += _currentLevel.OnItemCollected;
        InvokeLevelDataChangeEvent();
    }

    void OnDestroy()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.OnGameStateChanged -= OnGameStateChanged;
        }
        GlobalNofitier.Instance.OnEvent -= OnGlobalEvent;
        GameSettings.Instance.PlayerSaveData.ItemCollectionData.OnItemAdd -= _currentLevel.OnItemCollected;
        _currentLevel.OnDataChanged -= InvokeLevelDataChangeEvent;
        _currentLevel.OnDestroy();
        if (ItemGenerator.Instance != null)
        {
            ItemGenerator.Instance.ClearUp();
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public virtual void Update()
    {
        _currentLevel.Update();
    }

    protected virtual void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.Start:
                // the classic mode counts the ammunition; the skeet mode, as the time mode, does not
                GameConfig.Instance.UnlimitedAmmo = LevelType == PlayLevelType.SkeetLevel;
                _currentLevel.StartGame();
                break;
            case GameState.Reborn:
                _currentLevel.Reborn();
                break;
            case GameState.Finishing:
            case GameState.Finish:
                _currentLevel.FinishGame();
                break;
        }
    }

    /// <summary>
    /// The first game of the battle starts once the view is in place (GameReadyEvent); restarts and reborns
    /// come as their own events. When it ends its items are cleared (no more waves), it is counted and the earnings
    /// are saved.
    /// </summary>
    private void OnGlobalEvent(GlobalEvent e, GlobalEventArgs args)
    {
        switch (e)
        {
            case GlobalEvent.GameReadyEvent:
                if (!_isPlaying)
                {
                    GlobalNofitier.Instance.Send(GlobalEvent.GameStartEvent, GlobalEventArgs.DefaultNothing);
                }
                break;
            case GlobalEvent.GameStartEvent:
                _isPlaying = true;
                break;
            case GlobalEvent.GameFinishingEvent:
                ItemGenerator.Instance.ClearUp();
                // a game is counted once, not again when it ends after a reborn
                if (!GameController.Instance.CheckRebornStatus())
                {
                    GameSettings.Instance.PlayerSaveData.MyRecordData.AddGamePlayCount();
                }
                GameSettings.ScheduleSave();
                break;
            case GlobalEvent.GameFinishEvent:
                _isPlaying = false;
                GameSettings.ScheduleSave();
                break;
            case GlobalEvent.DestroyCountEvent:
                _currentLevel.OnDestroyCountEvent(e, args);
                break;
            case GlobalEvent.DropGroundCountEvent:
                _currentLevel.OnDropGroundCountEvent(e, args);
                break;
        }
    }

    public void OnBomb()
    {
        _currentLevel.OnBomb();
    }

    protected void InvokeLevelDataChangeEvent()
    {
        if (OnLevelDataChanged != null)
        {
            OnLevelDataChanged(this);
        }
    }
}
