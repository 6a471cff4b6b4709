/*
 * Holds the daily login gift state: the next gift id, when a gift was last received and a
 * first-load flag, all serialized opt-in. A gift is due when the last receive day differs from
 * today and NextId is not -1. CanReceiveToday also unlocks weapon and grenade prizes from earlier
 * gifts that the player does not own yet. It queues them as new weapons and opens the NewWeapon
 * window. ReceiveToday calls it and then moves NextId along the template chain.
 */
using System;
using Assets.Code.Core;
using Assets.Code.Core.Window;
using Assets.Code.Views;
using Code.Settings.PlayerData;
using Code.TemplateData;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace Code.Settings
{
	[JsonObject(MemberSerialization.OptIn)]
	public class LoginGiftData : BaseDataSave
	{
		[JsonProperty]
		public int NextId;

		[JsonProperty]
		public DateTime LastReceiveTime;

		[JsonProperty]
		public bool FirstLoaded = true;

		public bool CheckCanRecieveState(DateTime currentTime)
		{
			return LastReceiveTime.Date != currentTime.Date && NextId != -1;
		}

		public bool CanReceiveToday(DateTime currentTime)
		{
			// While FirstLoaded is true the call returns false even if a gift is due, and it
			// clears the flag, so later calls depend only on the day and NextId.
			var result = LastReceiveTime.Date != currentTime.Date && NextId != -1 && !FirstLoaded;
			FirstLoaded = false;

			NewWeaponContext context = null;
			foreach (var pair in TemplateDataManager.LoginGiftTemplateManager.DataDictionary)
			{
				var template = pair.Value;
				// With NextId -1 every template is scanned; otherwise only ids below NextId are
				// scanned, so NextId 4 keeps ids below 4.
				if (NextId != -1 && template.Id >= NextId)
				{
					continue;
				}

				foreach (var prize in template.Prize)
				{
					var itemInfo = TemplateDataManager.ItemTemplateManager.Get(prize.ItemId);
					if (itemInfo == null)
					{
						continue;
					}

					if (itemInfo.Type != ItemType.Weapon && itemInfo.Type != ItemType.Grenade)
					{
						continue;
					}

					var data = GameSettings.Instance.PlayerSaveData.ProductData;
					if (data.IsOwned(itemInfo.ItemId))
					{
						continue;
					}
					
					data.UnlockItem(itemInfo.ItemId, false);
					if (context == null)
					{
						context = new NewWeaponContext {Type = NewWeaponContext.ContentType.Weapon};
					}
					context.WeaponId.Enqueue(itemInfo.ItemId);

					foreach (var weaponId in context.WeaponId)
					{
						if (!GameController.Instance.NewWeaponId.Contains(weaponId))
						{
							GameController.Instance.NewWeaponId.Enqueue(weaponId);
						}
					}
				}
			}

			if (context != null)
			{
				foreach (var weaponId in context.WeaponId)
				{
					if (!GameController.Instance.NewWeaponId.Contains(weaponId))
					{
						GameController.Instance.NewWeaponId.Enqueue(weaponId);
					}
				}
				
				// The two callbacks send the top canvas hide and show events around the NewWeapon
				// window, which loads additively with the weapon context.
				WindowManager.Instance.OpenWindow("NewWeapon", arg =>
				{
					GlobalNofitier.Instance.Send(GlobalEvent.UITopCanvasHideEvent, GlobalEventArgs.DefaultNothing);
				}, (arg1, arg2) =>
				{
					GlobalNofitier.Instance.Send(GlobalEvent.UITopCanvasShowEvent, GlobalEventArgs.DefaultNothing);
				}, context, LoadSceneMode.Additive);
			}

			return result;
		}

		public void ReceiveToday(DateTime currentTime)
		{
			if (!CanReceiveToday(currentTime))
			{
				Logger.LogInfoFormat("cannot receive gift, last receive day({0}) == current day({1}", LastReceiveTime.Date, currentTime.Date);
				return ;
			}

			var giftId = NextId;
			var template = TemplateDataManager.LoginGiftTemplateManager.Get(giftId);
			if (template == null)
			{
				Logger.LogWarningFormat("cannot find login gift id={0}, will from first day", giftId);
				giftId = TemplateDataManager.LoginGiftTemplateManager.StartId;
				template = TemplateDataManager.LoginGiftTemplateManager.Get(giftId);
			}
			
			LastReceiveTime = currentTime;
			NextId = template.NextId;
		    InvokeDataChange();
			Logger.LogInfoFormat("receive login gift, id={0}, next={1}, date={2}", giftId, NextId, currentTime.Date);
		}
	}
}
