/*
 * Tracks which hit items the player has collected and how many times each was smashed, keyed by
 * item id. After loading, it makes sure the dictionary exists and registers every template marked
 * AutoOwn with a zero count. AddItem is the only place entries are created: it raises OnItemAdd
 * for positive counts and always signals a data change. The level queries combine collected ids
 * with the hit item templates.
 */
using System;
using System.Collections.Generic;
using Code.Settings.PlayerData;
using Code.TemplateData;

namespace Code.Settings.ItemCollection
{
	public class ItemCollectionData : BaseDataSave
	{
		public Dictionary<int, ItemCollectInfo> CollectionDatas;

		public event Action<int,int,bool> OnItemAdd;

		public override void AfterLoaded()
		{
			if (CollectionDatas == null)
			{
				CollectionDatas = new Dictionary<int, ItemCollectInfo>();
			}
			foreach (var pair in TemplateDataManager.HitItemTemplateDataManager.DataDictionary)
			{
				var template = pair.Value;
				if (!template.AutoOwn)
				{
					continue;
				}
				// A zero count creates the entry without raising OnItemAdd or marking it new, so
				// auto-owned items become owned silently.
				AddItem(template.Id, 0);
			}
		}

		public void AddItem(int id, int count = 1)
		{
			ItemCollectInfo data;
			var isNew = false;
			// isNew is true only when this call creates the entry with a count above zero, and the
			// event fires before SmashCount is increased.
			if (!CollectionDatas.TryGetValue(id, out data))
			{
				data = new ItemCollectInfo {ItemId = id, IsChecked = false};
				CollectionDatas.Add(id, data);

				if (count > 0)
				{
					isNew = true;
				}
			}
			if (OnItemAdd != null && count > 0)
			{
				OnItemAdd(id, count, isNew);
			}
			data.SmashCount += count;

			InvokeDataChange();
		}

		public void CheckItem(int itemId)
		{
			ItemCollectInfo info;
			if (CollectionDatas.TryGetValue(itemId, out info))
			{
				info.IsChecked = true;
				InvokeDataChange();
			}
		}

		public bool IsOwned(int itemId)
		{
			return CollectionDatas.ContainsKey(itemId);
		}

		public bool IsNewItem(int itemId)
		{
			return !CollectionDatas.ContainsKey(itemId);
		}

		public List<int> GetOwnedItemListForLevel(int level, HitItemTemplate.HitItemType type = HitItemTemplate.HitItemType.Normal)
		{
			var ownedList = new List<int>();
			foreach (var pair in CollectionDatas)
			{
				var info = TemplateDataManager.HitItemTemplateDataManager.Get(pair.Key);
				if (info == null || info.Type != type)
				{
					continue;
				}
				if (info.MinLevel <= level)
				{
					ownedList.Add(pair.Key);
				}
			}

			return ownedList;
		}

		public List<int> GetNewItemListForLevel(int level, int sceneId)
		{
			var list = TemplateDataManager.HitItemTemplateDataManager.DataDictionary;
			var newItemList = new List<int>();
			foreach (var pair in list)
			{
				var data = pair.Value;
				if (data.MinLevel > level)
				{
					continue;
				}
				if (CollectionDatas.ContainsKey(pair.Key))
				{
					continue;
				}
				// UnlockSceneId 0 means any scene; for example, an item that unlocks in scene 3 is
				// skipped while the player is in scene 5.
				if (pair.Value.UnlockSceneId != 0 && pair.Value.UnlockSceneId != sceneId)
				{
					continue;
				}
				Logger.LogFormat("new item id={2}, unlock scene id={0}, current={1}", pair.Value.UnlockSceneId, sceneId, pair.Key);
				newItemList.Add(pair.Key);
			}

			return newItemList;
		}
	}
}
