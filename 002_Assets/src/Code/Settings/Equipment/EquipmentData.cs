using Code.Settings.PlayerData;
using Code.TemplateData;
using Newtonsoft.Json;

namespace Code.Settings.Equipment
{
	/// <summary>
	/// An equipment slot: 1 main gun, 2 second gun, 3 grenade.
	/// </summary>
	public class EquipmentSlot
	{
		public int SlotId;
		public int ItemId;
		public bool IsUnlock = true;
	}

	/// <summary>
	/// What the player has equipped.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class EquipmentData : BaseDataSave
	{
		[JsonProperty]
		public EquipmentSlot Weapon1 = new EquipmentSlot {SlotId = 1};

		[JsonProperty]
		public EquipmentSlot Weapon2 = new EquipmentSlot {SlotId = 2};

		[JsonProperty]
		public EquipmentSlot WeaponGrenade = new EquipmentSlot {SlotId = 3};

		public EquipmentSlot GetSlotBy(int slotId)
		{
			switch (slotId)
			{
				case 1:
					return Weapon1;
				case 2:
					return Weapon2;
				default:
					return WeaponGrenade;
			}
		}

		public void EquipSlot(EquipmentSlot slot, int itemId)
		{
			slot.ItemId = itemId;
			InvokeDataChange();
		}

		/// <summary>
		/// A new player carries the first gun and the first grenade that he owns.
		/// </summary>
		public override void AfterLoaded()
		{
			var products = GameSettings.Instance.PlayerSaveData.ProductData;
			foreach (var pair in TemplateDataManager.ItemTemplateManager.ItemDictionary)
			{
				if (!products.IsOwned(pair.Key))
				{
					continue;
				}
				if (Weapon1.ItemId == 0 && pair.Value.Type == ItemType.Weapon)
				{
					EquipSlot(Weapon1, pair.Key);
				}
				else if (WeaponGrenade.ItemId == 0 && pair.Value.Type == ItemType.Grenade)
				{
					EquipSlot(WeaponGrenade, pair.Key);
				}
			}
		}
	}
}
