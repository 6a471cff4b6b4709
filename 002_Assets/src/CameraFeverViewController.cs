/*
 * Turns an effect object on while the level's fever model is in the Fever state and off in every
 * other state. Start hooks game state changes, and each GameState.Start subscribes to the current
 * level's fever events. OnDestroy removes both subscriptions.
 */
using Assets.Code.Models;
using UnityEngine;

public class CameraFeverViewController : MonoBehaviour
{
    public GameObject EffectObject;
	// Use this for initialization
	void Start ()
	{
	    GameController.Instance.OnGameStateChanged += OnGameStateChanged;
        EffectObject.SetActive(false);
	}

    void OnDestroy()
    {
        GameController.Instance.OnGameStateChanged -= OnGameStateChanged;
        // LevelController may already be gone during teardown, so the unsubscribe is guarded.
        if (LevelController.Instance)
        {
            LevelController.Instance.FeverModel.OnFeverStateChange -= FeverModel_OnFeverStateChange;
        }
    }

    private void OnGameStateChanged(GameState state)
    {
        switch (state)
        {
            case GameState.Start:
                // Removing before adding leaves exactly one subscription when the game starts
                // again.
                LevelController.Instance.FeverModel.OnFeverStateChange -= FeverModel_OnFeverStateChange;
                LevelController.Instance.FeverModel.OnFeverStateChange += FeverModel_OnFeverStateChange;
                break;
        }
        
    }

    private void FeverModel_OnFeverStateChange(FeverModel arg1, FeverModel.FeverState arg2, FeverModel.FeverTrigger arg3)
    {
        if (arg2 == FeverModel.FeverState.Fever)
        {
            EffectObject.SetActive(true);
        }
        else
        {
            EffectObject.SetActive(false);
        }
     
    }
}
