namespace Code.Settings.PlayerData
{
	/// <summary>
	/// Items that are not templates of their own.
	/// </summary>
	public enum ItemId
	{
		Gold = 1,
		Money = 3,
		Score = 5,
	}
}
