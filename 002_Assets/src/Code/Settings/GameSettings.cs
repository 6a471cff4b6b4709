using System;
using System.Collections.Generic;
using Assets.Code.Models;
using Assets.Code.Utils;
using Code.TemplateData;
using Newtonsoft.Json;
using UnityEngine;

namespace Code.Settings
{
	/// <summary>
	/// The player's saved progress and the game's settings (Configs/GameSettings.json).
	/// Lives on an object kept across scenes: it runs the daily refresh, ticks the task managers and saves what changed, and when the game closes.
	/// </summary>
	public class GameSettings : MonoBehaviour
	{
		public const string SaveFileName = "PlayerSave.json";
		private const string SettingsFile = "Configs/GameSettings.json";

		public static GameSettings Instance { get; private set; }

		public static string ShortUrl = string.Empty;
		public static float CameraZPos = -10f;
		public static float CameraFieldOfView = 60f;
		public static string TransferUploadUrl = string.Empty;
		public static string TransferDownloadUrl = string.Empty;
		public static string LeaderBoardUrl = string.Empty;
		public static string RedeemUrl = string.Empty;
		public static List<int> GoldenGuns = new List<int>();
		public static bool NeedBanner;

		public PlayerSaveData PlayerSaveData;
		public int MaxArcadeUnlockScore;
		public int MaxSkeetUnlockScore;
		public PlayerBaseAttribute PlayerBaseAttributeConfig = new PlayerBaseAttribute();

		private static bool _saveScheduled;
		private DateTime _today;

		/// <summary>
		/// Reads the tables, the configs and the settings, then the player's save.
		/// </summary>
		public static void Load()
		{
			TemplateDataManager.Load();
			// The holder is created once and kept across scene loads; a second Load reuses it and
			// only reads the files again.
			if (Instance == null)
			{
				var holder = new GameObject("GameSettings");
				DontDestroyOnLoad(holder);
				Instance = holder.AddComponent<GameSettings>();
			}
			// A key missing from the settings file leaves the field's default (null, 0 or false),
			// and that default is copied below.
			var settings = JsonConvert.DeserializeObject<SettingsFileData>(FileHelper.SimpleLoad(SettingsFile));
			ShortUrl = settings.ShortUrl;
			CameraZPos = settings.CameraZPos;
			CameraFieldOfView = settings.CameraFieldOfView;
			TransferUploadUrl = settings.TransferUploadUrl;
			TransferDownloadUrl = settings.TransferDownloadUrl;
			LeaderBoardUrl = settings.LeaderBoardUrl;
			RedeemUrl = settings.RedeemUrl;
			GoldenGuns = settings.GoldenGuns;
			NeedBanner = settings.NeedBanner;
			Instance.MaxArcadeUnlockScore = settings.MaxArcadeUnlockScore;
			Instance.MaxSkeetUnlockScore = settings.MaxSkeetUnlockScore;
			Instance.PlayerBaseAttributeConfig = settings.PlayerBaseAttribute;
			// Reload uses Instance, so Instance must be set before this call.
			Reload();
		}

		/// <summary>
		/// Reads the player's save again (after it was replaced, e.g. by an account transfer).
		/// </summary>
		public static void Reload()
		{
			_saveScheduled = false;
			Instance.PlayerSaveData = new PlayerSaveData();
			Instance.PlayerSaveData.Load(SaveFileName);
			// MinValue never equals a date, so CheckNewDay always refreshes a newly read save.
			Instance._today = DateTime.MinValue;
			Instance.CheckNewDay();
			// Saves at once so the refresh just applied is written.
			Save();
		}

		public static void Save()
		{
			// Clears the schedule so LateUpdate does not write the same save again this frame.
			_saveScheduled = false;
			Instance.PlayerSaveData.Save(SaveFileName);
		}

		/// <summary>
		/// Saves at the end of this frame, once however often it is asked.
		/// </summary>
		public static void ScheduleSave()
		{
			_saveScheduled = true;
		}

		private void CheckNewDay()
		{
			var now = DateTime.Now;
			// Only the date is compared, so the refresh runs once per local calendar day. Crossing
			// midnight during play triggers it in the next Update.
			if (now.Date == _today)
			{
				return;
			}
			_today = now.Date;
			PlayerSaveData.MyRefreshDateData.CheckRefresh(now);
			PlayerSaveData.MyRefreshDateData.CheckRefreshDate(RefreshDateType.DailyTaskDateType);
		}

		void Update()
		{
			if (PlayerSaveData == null)
			{
				return;
			}
			CheckNewDay();
			// Unscaled time keeps the managers counting while the game is paused (time scale 0) or
			// slowed.
			PlayerSaveData.MyDailyTaskManager.Update(Time.unscaledDeltaTime);
			PlayerSaveData.MyAchievemntManager.Update(Time.unscaledDeltaTime);
			PlayerSaveData.FreeGiftManager.Update(Time.unscaledDeltaTime);
		}

		void LateUpdate()
		{
			// && binds tighter than ||, so this saves when a save is scheduled, or when the save
			// data marks a change itself.
			if (_saveScheduled || PlayerSaveData != null && PlayerSaveData.NeedSave)
			{
				Save();
			}
		}

		void OnApplicationQuit()
		{
			PlayerSaveData.Save(SaveFileName, true);
		}

		public class PlayerBaseAttribute
		{
			public Dictionary<PlayerAttribute, int> BaseValues = new Dictionary<PlayerAttribute, int>();

			private IntAttribute<PlayerAttribute> _playerAttribute;

			public IntAttribute<PlayerAttribute> PlayerAttribute
			{
				get
				{
					// Built from BaseValues on the first read only; later changes to BaseValues
					// are not seen.
					if (_playerAttribute == null)
					{
						_playerAttribute = new IntAttribute<PlayerAttribute>();
						foreach (var pair in BaseValues)
						{
							_playerAttribute[pair.Key] = pair.Value;
						}
					}
					return _playerAttribute;
				}
			}
		}

		private class SettingsFileData
		{
			public string ShortUrl;
			public float CameraZPos;
			public float CameraFieldOfView;
			public string TransferUploadUrl;
			public string TransferDownloadUrl;
			public string LeaderBoardUrl;
			public string RedeemUrl;
			public List<int> GoldenGuns;
			public bool NeedBanner;
			public int MaxArcadeUnlockScore;
			public int MaxSkeetUnlockScore;
			public PlayerBaseAttribute PlayerBaseAttribute;
		}
	}
}
