using System;

namespace Code.Settings.PlayerData
{
	/// <summary>
	/// A part of the player's saved data.
	/// </summary>
	public interface IDataSave
	{
		event Action<IDataSave> OnDataChangeEvent;

		void AfterLoaded();

		void BeforeSave();
	}
}
