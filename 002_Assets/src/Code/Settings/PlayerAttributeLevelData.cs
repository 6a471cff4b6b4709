/*
 * Stores the upgrade level of each player attribute and spends gold to raise it. UpgradeLevel
 * checks the level cap, looks up the cost template for the current level, spends gold from the
 * inventory, then increments the level and signals a data change.
 */
using Assets.Code.Models;
using Assets.Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Code.Settings
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerAttributeLevelData : BaseDataSave
	{
		[JsonProperty]
		public Dictionary<PlayerAttribute, int> PlayerAttributeLevel = new Dictionary<PlayerAttribute, int>();

		public bool UpgradeLevel(PlayerAttribute attr)
		{
			//1. check gold
			var oldLevel = this.GetAttributeLevel(attr);
			var top = TemplateDataManager.AttributeLevelDataManager.GetTopLevel(attr);
			// Returns false without spending anything when the attribute is already at or above
			// the top level.
			if (oldLevel >= top)
			{
				return false;
			}

			// The cost comes from the template for the current level; for example, going from
			// level 2 to level 3 charges the level-2 cost.
			var template = TemplateDataManager.AttributeLevelDataManager.Get(attr, oldLevel);
			if (template == null)
			{
				Logger.LogWarningFormat("attribute level not found, level={0}", oldLevel);
				return false;
			}

            var inventory = GameSettings.Instance.PlayerSaveData.Inventory;
			var gold = inventory.GetNum(ItemId.Gold);
			if (gold < template.Cost)
			{
				Logger.LogWarningFormat("fail to upgrade, gold not enough, need={0}, have={1}", template.Cost, gold);
				return false;
			}

			inventory.Spend(ItemId.Gold, template.Cost, "attribute");

			// 2. increase level
			this.IncreaseAttributeLevel(attr);

			return true;
		}

		public int GetAttributeLevel(PlayerAttribute attr)
		{
			int level;
			// Attributes that were never upgraded are missing from the dictionary, so they read as
			// level 0.
			this.PlayerAttributeLevel.TryGetValue(attr, out level);
			return level;
		}

		private int IncreaseAttributeLevel(PlayerAttribute attr)
		{
			var curLevel = 0;
			if (PlayerAttributeLevel.ContainsKey(attr))
			{
				curLevel = PlayerAttributeLevel[attr];
			}

			curLevel ++;
			PlayerAttributeLevel[attr] = curLevel;

			InvokeDataChange();
			return curLevel;
		}
	}
}
