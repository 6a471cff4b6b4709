using Code.Settings;
using UnityEngine;

/// <summary>
/// 找到一个未收集的武器
/// </summary>
public class NewWeaponWatcher : MonoBehaviour
{
    public GameObject HintObject;

    private void Start()
    {
        // Initial state; later changes arrive through the event.
        HintObject.SetActive(GameSettings.Instance.PlayerSaveData.MyHintManager.CheckNewWeaponHint());
        GameSettings.Instance.PlayerSaveData.MyHintManager.NewWeaponChangeEvent += OnNewWeaponChanged;
    }

    private void OnDestroy()
    {
        // Mirrors Start's subscription so the event never reaches a destroyed object.
        GameSettings.Instance.PlayerSaveData.MyHintManager.NewWeaponChangeEvent -= OnNewWeaponChanged;
    }

    private void OnNewWeaponChanged(Assets.Code.Models.HintManager manager)
    {
        HintObject.SetActive(manager.NewWeaponList.Count > 0);
    }
}
