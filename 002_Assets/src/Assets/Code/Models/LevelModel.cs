/*
 * Loads a JSON array of level rows from the level folder under the resource config path into
 * LevelConfig.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Code.Models
{
    public class LevelModel
    {
		/// <summary>
		/// This field is static and writable, so changing it switches the file for every later
		/// Load.
		/// </summary>
		public static string ModelName = "Level1.json";

		private List<LevelItem> _levelConfig = new List<LevelItem>();

		public List<LevelItem> LevelConfig { get { return _levelConfig; } }

		public void Load()
		{
			var path = Utils.FileHelper.ResourceConfigPath + "level/" + ModelName;
			var text = Utils.FileHelper.SimpleLoad(path);
			// Replaces the whole list; before Load, the list is empty.
			_levelConfig = JsonConvert.DeserializeObject<List<LevelItem>>(text);
		}
	}

	public class LevelItem
	{
		public int Time;
		public int GenerateInterval;
		public int MaxGenItemNum;
		public int DropBagId;
	}
}
