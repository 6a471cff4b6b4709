using Code.Settings;
using UnityEngine;
using PlayerData = Code.Settings.PlayerData;

public class DailyRewardChecker : MonoBehaviour
{
    void Awake()
    {
        GameSettings.Instance.PlayerSaveData.LoginGiftData.OnDataChangeEvent += OnDataChanged;
        // Apply the saved state at once; the handler ignores its argument, so null works.
        OnDataChanged(null);
    }

    void OnDestroy()
    {
        GameSettings.Instance.PlayerSaveData.LoginGiftData.OnDataChangeEvent -= OnDataChanged;
    }
    private void OnDataChanged(PlayerData.IDataSave obj)
    {
        // A NextId of -1 hides this object; nothing here shows it again.
        if (GameSettings.Instance.PlayerSaveData.LoginGiftData.NextId == -1)
        {
            gameObject.SetActive(false);
        }
    }
}
