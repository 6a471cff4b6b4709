/*
 * Shows the current level, and for non-skeet levels the wave as well, refreshing whenever the
 * level controller reports a data change. It follows the same pattern as the time panel:
 * RegisterProgress in Awake, then subscribe and UnregisterProgress in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using Code.Controllers;
using Code.Settings;

public class WavePanelController : ProgressItemBase
{
    public Text WaveText;

    void Awake()
    {
        RegisterProgress();   
    }
    
    void Start()
    {        
        LevelController.Instance.OnLevelDataChanged += OnLevelDataChanged;
            
        UnregisterProgress();
    }

    void OnDestroy()
    {
        // Unity's object truth test is false for a missing or already-destroyed controller, so
        // unsubscribing is skipped during teardown.
        if (LevelController.Instance)
        {
            LevelController.Instance.OnLevelDataChanged -= OnLevelDataChanged;
        }
    }

    private void OnLevelDataChanged(LevelController controller)
    {
        // Skeet levels show only the level number, such as "4"; other levels show level and wave,
        // such as "4-2".
        if (controller.LevelType == PlayLevelType.SkeetLevel)
        {
            WaveText.text = string.Format("{0}", controller.CurrentLevel.CurrentLevel);
        }
        else
        {
            WaveText.text = string.Format("{0}-{1}", controller.CurrentLevel.CurrentLevel, controller.CurrentLevel.CurrentWave);
        }
    }
}
