namespace Code.Settings
{
	/// <summary>
	/// The game modes. Task conditions name them as id - 1, so id 0 means any mode.
	/// </summary>
	public enum PlayLevelType
	{
		AnyLevel = -1,
		ClassicLevel = 0,
		NormalLevel = ClassicLevel,
		AdventureLevel = ClassicLevel,
		TimeLevel = 1,
		SkeetLevel = 2,
	}
}
