using System.Collections.Generic;
using Assets.Code.Utils.Statistics;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using CodeStage.AntiCheat.ObscuredTypes;
using Newtonsoft.Json;

namespace Assets.Code.Settings
{
	[JsonObject(MemberSerialization.OptIn)]
	public class Inventory : BaseDataSave
	{
		[JsonProperty]
		public Dictionary<int, int> _itemNumDictionary = new Dictionary<int, int>();

		/// <summary>
		/// Live counts are kept as ObscuredInt here. _itemNumDictionary is only the serialized
		/// copy, refilled in BeforeSave and read back in AfterLoaded.
		/// </summary>
		private Dictionary<int, ObscuredInt> _tempNumDictionary = new Dictionary<int, ObscuredInt>();

		public bool Add(ItemId itemId, int num, string source = "")
		{
			return this.Add((int)itemId, num, source);
		}

		public bool Add(int itemId, int num, string source = "")
		{
			// Zero or negative amounts change nothing but still report success.
			if (num <= 0)
			{
				return true;
			}

			Logger.LogFormat("[Inventory]add, id={0}, num={1}", itemId, num);

			var template = TemplateDataManager.ItemTemplateManager.Get(itemId);
			// Weapons are never counted. Adding one unlocks it in ProductData instead, and num is
			// ignored.
			if (template != null && template.Type == ItemType.Weapon)
			{
				GameSettings.Instance.PlayerSaveData.ProductData.UnlockItem(itemId, true);
				InvokeDataChange();
				Logger.LogFormat("[Inventory]unlock weapon, id={0}, num={1}", itemId, num);
				return true;
			}

			if (_tempNumDictionary.ContainsKey(itemId))
			{
				_tempNumDictionary[itemId] = (ObscuredInt)(_tempNumDictionary[itemId] + num);
			}
			else
			{
				_tempNumDictionary[itemId] = num;
			}

		    if (itemId == (int)ItemId.Gold)
		    {
                //银币变动统计
				Umeng.GA.Bonus(num, ItemSource.GetBonusSource(source));
            }

            InvokeDataChange();
			return true;
		}

		public int GetNum(ItemId itemId)
		{
			return this.GetNum((int)itemId);
		}

		public int GetNum(int itemId)
		{
			ObscuredInt num = 0;
			this._tempNumDictionary.TryGetValue(itemId, out num);

			return (int)num;
		}

		public bool Spend(ItemId itemId, int num, string source = "")
		{
			return this.Spend((int)itemId, num, source);
		}

		public bool Spend(int itemId, int num, string source = "")
		{
			if (num <= 0)
			{
				return true;
			}

			var result = true;
			var curNum = this.GetNum(itemId);
			// Spending is all-or-nothing: with 3 held, spending 5 returns false and leaves 3.
			if (curNum < num)
			{
				result = false;
			}
			else
			{
				_tempNumDictionary[itemId] = (ObscuredInt) (_tempNumDictionary[itemId] - num);
				this.InvokeDataChange();
			}

			Logger.LogFormat("[Inventory]spend, id={0}, num={1}, result={2}", itemId, num, result);
		    if (result && itemId == (int)ItemId.Gold)
		    {
                //银币变动统计
		        Umeng.GA.Buy(source, 1, num);
		    }
			return result;
		}

		public bool HaveEnough(ItemId itemId, int num)
		{
			return this.HaveEnough((int)itemId, num);
		}

		public bool HaveEnough(int itemId, int num)
		{
			// Unknown items count as 0.
			return this.GetNum(itemId) >= num;
		}

		public override void BeforeSave()
		{
			_itemNumDictionary.Clear();
			foreach (var pair in _tempNumDictionary)
			{
				_itemNumDictionary.Add(pair.Key, pair.Value);
			}
		}

		public override void AfterLoaded()
		{
			var dict = _itemNumDictionary;
			// An empty or missing saved table leaves the current counts as they are.
			if (dict == null || dict.Count <= 0)
			{
				return;
			}

			_tempNumDictionary.Clear();
			foreach (var pair in dict)
			{
				_tempNumDictionary.Add(pair.Key, pair.Value);
			}
		}
	}
}
