using System.Collections.Generic;
using UnityEngine;
using System;
using Assets.Code.Utils;
using Assets.Code.Views;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;

public class DaysRewardController : MonoBehaviour
{
    public Transform Parent;

    /// <summary>
    /// Shared by every instance and loaded from Resources only once.
    /// </summary>
    static GameObject _prefab;

    LoginGiftTemplate _currentData;

    void Start ()
    {
        if (_prefab == null)
        {
            _prefab = Resources.Load<GameObject>("Prefabs/UIPrefabs/Reward/DaysRewardItem");
        }
        Load();
        MyUtils.UpdateTextFont();
    }

    private void OnEnable()
    {
        GameController.Instance.RegisterBackButton(OnBack);
    }

    private void OnDisable()
    {
        GameController.Instance.UnRegisterBackButton(OnBack);
    }

    void Load()
    {
        // -1 skips the rebuild entirely, so any existing items are left as they are.
        if (GameSettings.Instance.PlayerSaveData.LoginGiftData.NextId == -1)
        {
            return;
        }

        int count = Parent.childCount;
        // Reverse order with DestroyImmediate keeps each remaining index valid and clears old
        // items before the new ones are added.
        for (int i = count - 1; i >= 0; i--)
        {
            DestroyImmediate(Parent.GetChild(i).gameObject);
        }
        Dictionary<int, LoginGiftTemplate> dataDictionary = TemplateDataManager.LoginGiftTemplateManager.DataDictionary;

        int id = GameSettings.Instance.PlayerSaveData.LoginGiftData.NextId;
        _currentData = TemplateDataManager.LoginGiftTemplateManager.Get(id);
        // An unknown saved id falls back to StartId, so the list shows as if starting from the
        // first day.
        if (_currentData == null)
        {
            Logger.LogWarningFormat("cannot find login gift id={0}, will from first day", id);
            id = TemplateDataManager.LoginGiftTemplateManager.StartId;
            _currentData = TemplateDataManager.LoginGiftTemplateManager.Get(id);
        }

        // The day number shown is a running count in the order Values yields, not the template Id.
        int dayId = 1;
        foreach (LoginGiftTemplate data in dataDictionary.Values)
        {
            GameObject go = Instantiate(_prefab);
            go.transform.SetParent(Parent);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            RewardItemController controller = go.GetComponent<RewardItemController>();
            RewardItemState state = RewardItemState.Received;
            if (data.Id < id)
            {
                state = RewardItemState.Received;
            }
            else if (data.Id == id)
            {
                if (GameSettings.Instance.PlayerSaveData.LoginGiftData.CanReceiveToday(DateTime.Now))
                {
                    state = RewardItemState.CanReceive;
                }
                else
                {
                    state = RewardItemState.CannotRecieve;
                }
            }
            else
            {
                state = RewardItemState.CannotRecieve;
            }
            // Only the first prize is shown or granted, so every template needs at least one
            // prize.
            ItemInfoTemplate itemData = TemplateDataManager.ItemTemplateManager.Get(data.Prize[0].ItemId);
            RewardItemContext context = new RewardItemContext()
            {
                Title = data.Title,
                DayId = dayId++,
                ItemId = data.Prize[0].ItemId,
                ItemNum = data.Prize[0].Num,
                State = state,
                IconPath = itemData.Icon
            };
            controller.OnReceive = HandleReceiveAction;
            controller.UpdateBy(context);
        }
    }

    public void HandleReceiveAction()
    {
		var loginGiftData = GameSettings.Instance.PlayerSaveData.LoginGiftData;
		// Checked again here, so a repeated tap grants nothing, although the list still reloads
		// and the window still closes.
		if (loginGiftData.CanReceiveToday(System.DateTime.Now))
		{
			// Gold goes through the coin animation from the screen centre; everything else goes
			// straight into the inventory.
			if (_currentData.Prize [0].ItemId == (int)ItemId.Gold) { // gold
				CoinController.AddObject (new Vector3 (Screen.width / 2, Screen.height / 2), CoinController.Type.Gold, _currentData.Prize [0].Num, "login_gift", true);
			} else {
				GameSettings.Instance.PlayerSaveData.Inventory.Add (_currentData.Prize [0].ItemId, _currentData.Prize [0].Num, "login_gift");
			}           
            loginGiftData.ReceiveToday(System.DateTime.Now);
		}

        Load();
        StartCoroutine(MyUtils.DelayTask(1.5f, () => { OnBack(); }));
    }

    public void OnBack()
    {
        WindowManager.Instance.CloseWindow("7DaysReward");
    }
}
