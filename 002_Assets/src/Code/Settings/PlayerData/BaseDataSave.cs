/*
 * Base for saved data parts; the load and save hooks do nothing by default, and InvokeDataChange
 * notifies listeners.
 */
using System;

namespace Code.Settings.PlayerData
{
	public class BaseDataSave : IDataSave
	{
		public event Action<IDataSave> OnDataChangeEvent;

		public virtual void AfterLoaded()
		{
			
		}

		public virtual void BeforeSave()
		{
		}

		protected void InvokeDataChange()
		{
			if (OnDataChangeEvent != null)
			{
				OnDataChangeEvent(this);
			}
		}
	}
}
