/*
 * Persists hint state through opt-in Newtonsoft.Json serialization: a list of weapon ids marked as
 * new, and a first-guide flag. Each change calls InvokeDataChange, and changes to the weapon list
 * also raise NewWeaponChangeEvent.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Code.Models
{
	[JsonObject(MemberSerialization.OptIn)]
    public class HintManager : global::Code.Settings.PlayerData.BaseDataSave
    {
		public event Action<HintManager> NewWeaponChangeEvent;

		[JsonProperty]
		public List<int> NewWeaponList;

		private bool _firstHintGuide = true;

		[JsonProperty]
		public bool FirstHintGuide
		{
			get { return _firstHintGuide; }
			set
			{
				_firstHintGuide = value;
				InvokeDataChange();
			}
		}

		public void AddNewWeapon(int id)
		{
			// Duplicate ids are kept; the list must already have been created by AfterLoaded.
			NewWeaponList.Add(id);
			InvokeDataChange();
			if (NewWeaponChangeEvent != null)
			{
				NewWeaponChangeEvent(this);
			}
		}

		public void CleanUpNewWeapon()
		{
			NewWeaponList.Clear();
			InvokeDataChange();
			if (NewWeaponChangeEvent != null)
			{
				NewWeaponChangeEvent(this);
			}
		}

		public bool CheckNewWeaponHint()
		{
			return NewWeaponList.Count > 0;
		}

		public override void AfterLoaded()
		{
			// If the loaded data left the list null, an empty list is created here.
			if (NewWeaponList == null)
			{
				NewWeaponList = new List<int>();
			}
		}
	}
}
