/*
 * Parses pairs of item id and count from text such as 1:5=2:10, which yields two entries.
 */
namespace Code.Settings.PlayerData
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Format: id:num=id:num=id:num=id:num…….
	/// </summary>
	public class SimpleItemNum
	{
		public int ItemId;

		public int Num;

		public SimpleItemNum Clone()
		{
			return MemberwiseClone() as SimpleItemNum;
		}

		public static List<SimpleItemNum> ParseSimpleItemList(string itemNumString)
		{
			var array = itemNumString.Split('=');
			var list = new List<SimpleItemNum>();
			foreach (var oneString in array)
			{
				var simpleItem = ParseSimpleItemNum(oneString);
				if (simpleItem != null)
				{
					list.Add(simpleItem);
				}
			}

			return list;
		}

		public static SimpleItemNum ParseSimpleItemNum(string itemString)
		{
			// Segments without a colon are dropped, so an empty string gives an empty list; parts
			// after the second are ignored, and non-numeric parts make int.Parse throw.
			var splitArray = itemString.Split(':');
			if (splitArray.Length < 2)
			{
				return null;
			}

			var simpleItem = new SimpleItemNum
				{
					ItemId = int.Parse(splitArray[0]),
					Num = int.Parse(splitArray[1]),
				};
			return simpleItem;
		}
	}
}
