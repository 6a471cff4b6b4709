using Code.Settings;
using UnityEngine;
using PlayerData = Code.Settings.PlayerData;

public class DailyRewardChecker : MonoBehaviour
{
    void Awake()
    {
        GameSettings.Instance.PlayerSaveData.LoginGiftData.OnDataChangeEvent += OnDateChanged;
        OnDateChanged(null);
    }

    void OnDestroy()
    {
        GameSettings.Instance.PlayerSaveData.LoginGiftData.OnDataChangeEvent -= OnDateChanged;
    }
    private void OnDateChanged(PlayerData.IDataSave obj)
    {
        if (GameSettings.Instance.PlayerSaveData.LoginGiftData.NextId == -1)
        {
            gameObject.SetActive(false);
        }
    }
}
