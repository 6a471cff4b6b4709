namespace Code.Settings.ItemCollection
{
	/// <summary>
	/// A kind of hit item the player has met: how many he smashed, and whether he has looked at it in the collection.
	/// </summary>
	public class ItemCollectInfo
	{
		public int ItemId;
		public int SmashCount;
		public bool IsChecked;
	}
}
