using System.Collections.Generic;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Code.Settings.PlayerData;
using Code.TemplateData;
using Newtonsoft.Json;

namespace Code.Settings.Product
{
	/// <summary>
	/// One product (gun, grenade, scene map) in the player's warehouse, with its unlock progress.
	/// </summary>
	public class ProductItemStored
	{
		public int ItemId;
		public bool IsUnlock;
		public UnlockType UnlockType;
		public int LeftCount;
		public int UnlockValue;
	}

	/// <summary>
	/// The products the player has, and how far the locked ones are from unlocking.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public class ProductData : BaseDataSave
	{
		[JsonProperty]
		public Dictionary<int, ProductItemStored> StoredItems = new Dictionary<int, ProductItemStored>();

		public int OwnedCount { get; private set; }
		public int TotalCount { get; private set; }
		public int GoldenOwnedCount { get; private set; }
		public int GoldenTotalCount { get; private set; }

		public bool IsStored(int itemId)
		{
			return StoredItems.ContainsKey(itemId);
		}

		public bool IsOwned(int itemId)
		{
			ProductItemStored item;
			return StoredItems.TryGetValue(itemId, out item) && item.IsUnlock;
		}

		/// <summary>
		/// Buys a product that unlocks by gold: spends its price and unlocks it.
		/// </summary>
		public bool BuyItem(int itemId)
		{
			ProductItemStored item;
			if (!StoredItems.TryGetValue(itemId, out item) || item.IsUnlock || item.UnlockType != UnlockType.UnlockByGold)
			{
				return false;
			}
			if (!GameSettings.Instance.PlayerSaveData.Inventory.Spend(ItemId.Gold, item.UnlockValue, "buy_product"))
			{
				return false;
			}
			UnlockItem(itemId);
			return true;
		}

		public void UnlockItem(int itemId, bool saveTheData = true)
		{
			var item = GetOrStore(itemId);
			if (item.IsUnlock)
			{
				return;
			}
			item.IsUnlock = true;
			item.LeftCount = 0;
			var template = TemplateDataManager.ItemTemplateManager.Get(itemId);
			if (template != null && (template.Type == ItemType.Weapon || template.Type == ItemType.Grenade))
			{
				GameSettings.Instance.PlayerSaveData.MyHintManager.AddNewWeapon(itemId);
			}
			RecalculateCounts();
			InvokeDataChange();
			if (saveTheData)
			{
				GameSettings.ScheduleSave();
			}
		}

		/// <summary>
		/// Records how many more steps (videos, pieces) a locked product needs.
		/// </summary>
		public void UpdateStoreLeftCount(int itemId, int leftCount)
		{
			var item = GetOrStore(itemId);
			item.LeftCount = leftCount;
			item.UnlockValue = leftCount;
			InvokeDataChange();
		}

		/// <summary>
		/// Unlocks the products whose score condition the player's records now meet.
		/// </summary>
		public void CheckUnlockContidion()
		{
			var record = GameSettings.Instance.PlayerSaveData.MyRecordData;
			foreach (var item in new List<ProductItemStored>(StoredItems.Values))
			{
				if (item.IsUnlock)
				{
					continue;
				}
				var template = TemplateDataManager.ProductTemplateDataManager.IdDictionary.GetOrDefault(item.ItemId);
				if (template == null)
				{
					continue;
				}
				var reached = false;
				if (item.UnlockType == UnlockType.UnlockBySingleGameScore)
				{
					reached = BestScore(record, (PlayLevelType)((int)template.UnlockConditionValue - 1)) >= template.UnlockConditionValue2;
				}
				else if (item.UnlockType == UnlockType.UnlockByAccumulatedGameScore)
				{
					reached = record.ClassicAccumulateScore >= item.UnlockValue;
				}
				if (reached)
				{
					UnlockItem(item.ItemId);
				}
			}
		}

		private static int BestScore(RecordData record, PlayLevelType levelType)
		{
			switch (levelType)
			{
				case PlayLevelType.TimeLevel:
					return record.HighestTimeScore;
				case PlayLevelType.SkeetLevel:
					return record.HighestSkeetScore;
				default:
					return record.HighestScore;
			}
		}

		/// <summary>
		/// Counts the guns owned of all guns, and the golden ones of all golden ones.
		/// </summary>
		public void RecalculateCounts()
		{
			OwnedCount = TotalCount = GoldenOwnedCount = GoldenTotalCount = 0;
			foreach (var pair in TemplateDataManager.ProductTemplateDataManager.IdDictionary)
			{
				var template = TemplateDataManager.ItemTemplateManager.Get(pair.Key);
				if (template == null || template.Type != ItemType.Weapon)
				{
					continue;
				}
				var owned = IsOwned(pair.Key);
				TotalCount++;
				OwnedCount += owned ? 1 : 0;
				if (GameSettings.GoldenGuns.Contains(pair.Key))
				{
					GoldenTotalCount++;
					GoldenOwnedCount += owned ? 1 : 0;
				}
			}
		}

		private ProductItemStored GetOrStore(int itemId)
		{
			ProductItemStored item;
			if (!StoredItems.TryGetValue(itemId, out item))
			{
				item = new ProductItemStored {ItemId = itemId, UnlockType = UnlockType.AutoStored};
				var template = TemplateDataManager.ProductTemplateDataManager.IdDictionary.GetOrDefault(itemId);
				if (template != null)
				{
					item.UnlockType = template.UnlockConditionType;
					item.LeftCount = (int)template.UnlockConditionValue;
					item.UnlockValue = (int)template.UnlockConditionValue2;
				}
				StoredItems.Add(itemId, item);
			}
			return item;
		}

		/// <summary>
		/// Every product of the tables is in the warehouse; those stored automatically are unlocked.
		/// </summary>
		public override void AfterLoaded()
		{
			foreach (var pair in TemplateDataManager.ProductTemplateDataManager.IdDictionary)
			{
				if (!StoredItems.ContainsKey(pair.Key))
				{
					GetOrStore(pair.Key).IsUnlock = pair.Value.UnlockConditionType == UnlockType.AutoStored;
				}
			}
			RecalculateCounts();
		}
	}
}
