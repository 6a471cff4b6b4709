/*
 * Loads a list of nicknames from a JSON config file and returns a random entry from it; Load must
 * run first, because the list starts empty.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using Newtonsoft.Json;

namespace Code.Settings
{
	public class NameSetting
	{
		private static string ChineseNickName = "Configs/chinesenickname.json";

		public List<string> ChineseNameList = new List<string>();

		public void Load()
		{
			var configData = FileHelper.SimpleLoad(ChineseNickName);
			this.ChineseNameList = JsonConvert.DeserializeObject<List<string>>(configData);
		}

		public string GetRandomName()
		{
			return this.ChineseNameList[MyUtils.Random.Next(ChineseNameList.Count)];
		}
	}
}
