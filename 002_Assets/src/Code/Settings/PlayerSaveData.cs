using System.Collections.Generic;
using System.IO;
using Assets.Code.Core;
using Assets.Code.Models;
using Assets.Code.Models.Task;
using Assets.Code.Settings;
using Assets.Code.Utils;
using Code.Settings.Equipment;
using Code.Settings.ItemCollection;
using Code.Settings.PlayerData;
using Code.Settings.Product;
using Newtonsoft.Json;
using UnityEngine;

namespace Code.Settings
{
	[JsonObject(MemberSerialization.OptIn)]
	public class PlayerSaveData
	{
		private bool _isChange;

		[JsonProperty] public RecordData MyRecordData = new RecordData();

		[JsonProperty] public StoreData MyStoreData = new StoreData();

		[JsonProperty]
		public StoreManager MyStoreManager = new StoreManager();

		[JsonProperty] public Inventory Inventory = new Inventory();

		[JsonProperty] public PlayerAttributeLevelData PlayerAttributeLevelData = new PlayerAttributeLevelData();

		[JsonProperty]
		public ProductData ProductData = new ProductData();

		[JsonProperty]
		public EquipmentData EquipmentData = new EquipmentData();

		[JsonProperty] public RefreshDateData MyRefreshDateData = new RefreshDateData();

		[JsonProperty]
		public ItemCollectionData ItemCollectionData = new ItemCollectionData();

		[JsonProperty]
		public LoginGiftData LoginGiftData = new LoginGiftData();

		[JsonProperty]
		public FreeGiftManager FreeGiftManager = new FreeGiftManager();

		[JsonProperty]
		public TaskManager MyDailyTaskManager = new TaskManager();

		[JsonProperty] public AchievementManager MyAchievemntManager = new AchievementManager();

		[JsonProperty] public HintManager MyHintManager = new HintManager();

		[JsonProperty]
		public SkillData MySkillData = new SkillData();

		/// <summary>
		/// 所有数据对象
		/// </summary>
		private HashSet<IDataSave> _allDataSaves = new HashSet<IDataSave>();

		public PlayerSaveData()
		{
			this.InitAllDataSavers();
		}

		/// <summary>
		/// Only savers listed here get BeforeSave and AfterLoaded and can mark the file dirty. A
		/// new saver field needs adding here as well.
		/// </summary>
		private void InitAllDataSavers()
		{
			_allDataSaves.Add(Inventory);
			_allDataSaves.Add(this.PlayerAttributeLevelData);
			_allDataSaves.Add(ProductData);
			_allDataSaves.Add(EquipmentData);
			_allDataSaves.Add(ItemCollectionData);
			_allDataSaves.Add(MyRefreshDateData);
			_allDataSaves.Add(LoginGiftData);
			_allDataSaves.Add(FreeGiftManager);
			_allDataSaves.Add(MyAchievemntManager);
			_allDataSaves.Add(MyDailyTaskManager);
			_allDataSaves.Add(MyStoreData);
			_allDataSaves.Add(MyStoreManager);
			_allDataSaves.Add(MyRecordData);
			_allDataSaves.Add(MyHintManager);
			_allDataSaves.Add(MySkillData);

			// Any change event from a saver sets _isChange, which is what lets Save write.
			foreach (var save in _allDataSaves)
			{
				save.OnDataChangeEvent += this.OnDataChange;
			}
		}

		private void OnDataChange(IDataSave saver)
		{
			_isChange = true;
		}

		/// <summary>
		///  是否需要保存
		/// </summary>
		public bool NeedSave
		{
			get
			{
				return _isChange;
			}
		}

		/// <summary>
		/// 保存文件
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="force"></param>
		public void Save(string filePath, bool force = false)
		{
			// Nothing is written unless some saver reported a change or the caller forces it.
			if (!_isChange && !force)
			{
				return;
			}

			// 保存前的一些准备工作
			foreach (var dataSave in _allDataSaves)
			{
				dataSave.BeforeSave();
			}

			var content = JsonConvert.SerializeObject(this, Formatting.Indented);
			FileHelper.WriteFileInPersistent(filePath, content, true);

			// The flag is cleared only after the write call returns. If the write throws, the next
			// Save tries again.
			_isChange = false;
		}

		/// <summary>
		/// 读取文件
		/// </summary>
		/// <param name="filePath"></param>
		public void Load(string filePath)
		{
			// The backup is read only when the main file is absent or fails to parse. If both
			// fail, the constructor defaults stay.
			var backUpPath = filePath + "_backup";

			//1. load normal file
			if (File.Exists(FileHelper.CombinePersistPath(filePath)))
			{
				try
				{
					// This fills the existing instance, so members missing from the file keep
					// their defaults.
					JsonConvert.PopulateObject(FileHelper.ReadFileInPersistentOrDefault(filePath, true), this);
				}
				catch(System.Exception loadError)
				{
					Logger.LogErrorFormat("Load file fail, error={0}", loadError);
					Logger.Log("Load backup file");
					if (File.Exists(FileHelper.CombinePersistPath(backUpPath)))
					{
						try
						{
							JsonConvert.PopulateObject(FileHelper.ReadFileInPersistentOrDefault(backUpPath, true), this);
						}
						catch (System.Exception e)
						{
							Logger.LogErrorFormat("Load backup file fail, error={0}", e);
						}
					}
				}
			}
			else
			{
				if (File.Exists(FileHelper.CombinePersistPath(backUpPath)))
				{
					try
					{
						JsonConvert.PopulateObject(FileHelper.ReadFileInPersistentOrDefault(backUpPath, true), this);
					}
					catch (System.Exception e)
					{
						Logger.LogErrorFormat("Load backup file fail, error={0}", e);
					}
				}
			}

			//2. after loaded, convert some data
			foreach (var dataSaver in _allDataSaves)
			{
				dataSaver.AfterLoaded();
			}
		}
	}
}
