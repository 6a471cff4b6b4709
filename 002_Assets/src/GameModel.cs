/*
 * Holds the guns available for a run, the grenade and the PlayerModel, built from the player's
 * saved equipment and products. Load fills UsedGunList, ChangeGun and ReplaceGun change the
 * selection, and each change is announced through the events. ResetForGameStart and Update pass
 * their work on to PlayerModel.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Models;
using Code.Settings;
using Code.TemplateData;
using Code.Settings.Equipment;
using Code.Settings.Product;
using Newtonsoft.Json;
using UnityEngine;

public class GameModel
{
	public event Action OnGunReplaced;
	public event Action<int> OnGunSwitch;

	public event Action OnGunUpdate;

	public int GrenadeId;
	public List<int> UsedGunList = new List<int>();

    private int _currentGun = -1;

	private PlayerModel _playerModel = new PlayerModel();

	public PlayerModel PlayerModel
	{
		get { return _playerModel; }
		// OnPlayerModelChanged fires on every set, even for the same instance.
		set
		{
			if (_playerModel != value)
			{
				_playerModel = value;
			}
			if (OnPlayerModelChanged != null)
			{
				OnPlayerModelChanged(_playerModel);
			}
		}
	}

	public event Action<PlayerModel> OnPlayerModelChanged;

	public int CurrentGun
	{
		get
		{
			return _currentGun;
		}
		// OnGunSwitch fires on every set, even when the value is unchanged.
		set
		{
			if (_currentGun != value)
			{
				_currentGun = value;
			}
			if (OnGunSwitch != null)
			{
				OnGunSwitch(_currentGun);
			}
		}
	}

	private static void AddGunList(int itemId, List<int> gunList)
	{
		if (GameSettings.Instance.PlayerSaveData.ProductData.IsOwned(itemId))
		{
			if (TemplateDataManager.ItemTemplateManager.Get(itemId) != null)
			{
				gunList.Add(GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1.ItemId);
			}
		}
	}

	public void Load()
	{
		UsedGunList.Clear();
		EquipmentData equipment = GameSettings.Instance.PlayerSaveData.EquipmentData;
		ProductData product = GameSettings.Instance.PlayerSaveData.ProductData;
		AddGunList(equipment.Weapon1.ItemId, this.UsedGunList);
		// The grenade is set only if it is owned; otherwise GrenadeId keeps its previous value.
		if (product.IsOwned(equipment.WeaponGrenade.ItemId))
		{
			GrenadeId = equipment.WeaponGrenade.ItemId;
		}
		// If the equipped weapon was not added, the first unlocked item in StoredItems enumeration
		// order is used instead.
		if (UsedGunList.Count == 0)
		{
			foreach (var item in product.StoredItems)
			{
				if (item.Value.IsUnlock)
				{
					UsedGunList.Add(item.Key);
					break;
				}
			}
		}
		if (OnGunUpdate != null)
		{
			OnGunUpdate();
		}
	}

	public void ChangeGun()
	{
		var count = UsedGunList.Count;
		// Picks the first entry that differs from CurrentGun. With [3,7,9]: current 3 gives 7, and
		// current 7 gives 3, so only the first two guns alternate. With one gun, nothing happens.
		if (count > 1)
		{
			foreach (var item in UsedGunList)
			{
				if (item != CurrentGun)
				{
					CurrentGun = item;
					break;
				}
			}
		}
	}

	public void ReplaceGun(int id)
	{
		// CurrentGun is left unchanged, and OnGunUpdate listeners run before OnGunReplaced
		// listeners.
		UsedGunList.Clear();
		UsedGunList.Add(id);
		if (OnGunUpdate != null)
		{
			OnGunUpdate();
		}
		if (OnGunReplaced != null)
		{
			OnGunReplaced();
		}
	}

	public void ResetForGameStart(bool isReborn = false)
	{
		if (PlayerModel != null)
		{
			// isReborn chooses Reborn over a full Reset, and listeners are notified either way.
			if (isReborn)
			{
				PlayerModel.Reborn();
			}
			else
			{
				PlayerModel.Reset();
			}
			if (OnPlayerModelChanged != null)
			{
				OnPlayerModelChanged(PlayerModel);
			}
		}
	}


	public void Update(float time)
	{
		PlayerModel.Update(time);
	}
}
