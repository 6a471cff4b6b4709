/*
 * Tracks the player's combo and drives a Normal/Fever state machine built on the Stateless
 * library. AddCombo and StopCombo change the counters and fire triggers. Reaching
 * FeverNeedComboCount enters Fever, which starts a countdown that Update decrements each frame
 * until TimeUp returns to Normal. Leaving Fever raises the threshold for the next Fever, up to a
 * configured maximum. Callers read bonus multipliers, level scaling and an extra attribute that
 * depend on the current state and on _feverPercent. Init must run first, because it picks the
 * config and creates the machine that State and every trigger use.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Models
{
	public class FeverModel
    {
		/// <summary>
		/// ResetStateMachine neither starts in nor configures Initial.
		/// </summary>
		public enum FeverState {
			Normal,
			Fever,
			Initial
		}

		/// <summary>
		/// Only ComboEnough, TimeUp and ComboStop are configured; firing AddCombo, or TimeUp in
		/// Normal, goes to the empty unhandled-trigger handler instead of throwing.
		/// </summary>
		public enum FeverTrigger {
			ComboEnough,
			TimeUp,
			ComboStop,
			ReduceCombo,
			AddCombo
		}

		public int ComboCount { get { return _comboCount;}}
		/// <summary>
		/// Starts at the config value in Init and grows after each Fever exit; Restart does not
		/// reset it.
		/// </summary>
		public int FeverNeedComboCount;
		protected int _comboCount;
		/// <summary>
		/// Counts toward the next Fever and is cleared when Fever ends, while _comboCount keeps
		/// running until StopCombo.
		/// </summary>
		protected int _feverCombo;
		/// <summary>
		/// Grows with every AddCombo, is zeroed by StopCombo and is halved when Fever times out; it
		/// scales level speed and extra items.
		/// </summary>
		protected float _feverPercent;
		protected float _feverTime;
		public event Action<FeverModel, int> OnFeverComboCountChange; // int parameter is combo count
		public event Action<FeverModel, FeverState, FeverTrigger> OnFeverStateChange; // state
		protected global::Code.Settings.FeverConfig _feverConfig;
		protected Stateless.StateMachine<FeverState, FeverTrigger> _machine;
		public FeverModel()
		{
		}

		public FeverState State
		{
			get
			{
				return _machine.State;
			}
		}

		public virtual void Update()
		{
			if (State == FeverState.Fever)
			{
				// The first frame that takes the time below zero fires TimeUp, so Fever lasts
				// slightly past FeverTimeS.
				_feverTime -= Time.deltaTime;
				if (_feverTime < 0)
				{
					_machine.Fire(FeverTrigger.TimeUp);
				}	
			}
		}
		
		public virtual void Init()
		{
			_feverConfig = global::Code.Settings.GameConfig.Instance.FeverConfig;
			// Skeet levels use a separate config, and that choice stays until Init runs again.
			if (GameController.Instance.LevelType == global::Code.Settings.PlayLevelType.SkeetLevel)
			{
				_feverConfig = global::Code.Settings.GameConfig.Instance.SkeetModeFeverConfig;
			}
			FeverNeedComboCount = _feverConfig.FeverNeedComboCount;
			ResetStateMachine();
		}

		protected virtual void ResetStateMachine()
		{
			// The new machine starts in Normal, but the counters and FeverNeedComboCount are kept.
			_machine = new Stateless.StateMachine<FeverState, FeverTrigger>(FeverState.Normal);
			_machine.Configure(FeverState.Normal)
				.Ignore(FeverTrigger.ComboStop)
				.Permit(FeverTrigger.ComboEnough, FeverState.Fever);
			// Triggers with no configured handling, such as AddCombo, go here instead of throwing.
			_machine.OnUnhandledTrigger(OnUnhandledTrasition);
			_machine.Configure(FeverState.Fever)
				.OnEntry(OnFeverEnter)
				.OnExit(OnFeverExit)
				.Ignore(FeverTrigger.ComboEnough)
				.Permit(FeverTrigger.ComboStop, FeverState.Normal)
				.Permit(FeverTrigger.TimeUp, FeverState.Normal);
			_machine.OnTransitioned(OnStateTransitioned);
		}

		private void OnUnhandledTrasition(FeverState s, FeverTrigger t)
		{
		}

		public virtual void Restart()
		{
			// StopCombo runs on the old machine first, so a running Fever exits through
			// OnFeverExit before the machine is replaced.
			StopCombo();
			ResetStateMachine();
		}

		public void AddCombo(int count = 1)
		{
			_comboCount += count;
			_feverCombo += count;
			// A zero or negative count changes the counters but fires no trigger. Example:
			// threshold 10 and _feverCombo 9, then AddCombo() makes 10 and fires ComboEnough.
			if (count > 0)
			{
				if (_feverCombo >= FeverNeedComboCount)
				{
					_machine.Fire(FeverTrigger.ComboEnough);
				}
				else
				{
					_machine.Fire(FeverTrigger.AddCombo);
				}
			}
			_feverPercent += count;
			// Listeners are notified after any transition, so on entering Fever the timer is
			// already started.
			OnComboChange();
		}

		public void StopCombo()
		{
			_comboCount = 0;
			_feverCombo = 0;
			_feverPercent = 0;
			// In Fever this exits through OnFeverExit, which raises the threshold; in Normal,
			// ComboStop is ignored.
			_machine.Fire(FeverTrigger.ComboStop);
			OnComboChange();
		}

		public float GetLevelSpeedUpPercent()
		{
			// LerpUnclamped extrapolates past the config value: with LevelSpeedUpPercent 0.2 and
			// _feverPercent 30, p is 2 and the result is 0.4.
			float p = _feverPercent / 15;
			var delta = Mathf.LerpUnclamped(0, _feverConfig.LevelSpeedUpPercent, p);
			Logger.LogFormat("level speed up percent={0}", delta);
			return delta;
		}

		public float GetLevelExtraItemNumPercent()
		{
			float p = _feverPercent / 15;
			// Lerp clamps p to 0..1, so _feverPercent 30 gives exactly LevelExtraItemPercent.
			var delta = Mathf.Lerp(0, _feverConfig.LevelExtraItemPercent, p);
			Logger.LogFormat("level extra num percent={0}", delta);
			return delta;
		}

		public float GetCoinBonusMultiple()
		{
			if (State == FeverState.Fever)
			{
				return _feverConfig.FeverCoinBonusMultiple;
			}
			return 1;
		}

		public float GetScoreBonusMultiple()
		{
			if (State == FeverState.Fever)
			{
				return _feverConfig.FeverScoreBonusMultiple;
			}
			return 1;
		}

		[CanBeNull]
		public global::Code.TemplateData.IntAttribute<PlayerAttribute> GetPlayerAttribute()
		{
			// Outside Fever the result is null, so callers must handle having no attribute.
			if (State != FeverState.Fever)
			{
				return null;
			}
			return _feverConfig.FeverExtraAttribute;
		}

		protected void OnComboChange()
		{
			if (OnFeverComboCountChange != null)
			{
				OnFeverComboCountChange(this, _feverCombo);
			}
		}

		protected void StartFeverTime()
		{
			_feverTime = _feverConfig.FeverTimeS;
		}

		private void OnFeverEnter(Stateless.StateMachine<FeverState, FeverTrigger>.Transition transition)
		{
			StartFeverTime();
		}

		private void OnFeverExit(Stateless.StateMachine<FeverState, FeverTrigger>.Transition transition)
		{
			_feverCombo = 0;
			// Example: threshold 10, add 5 and max 12 give 12 rather than 15.
			FeverNeedComboCount += _feverConfig.FeverNeedComboCountAdd;
			if (FeverNeedComboCount > _feverConfig.FeverNeedComboCountMax)
			{
				FeverNeedComboCount = _feverConfig.FeverNeedComboCountMax;
			}

			// Only a timed-out Fever halves _feverPercent, for example from 8 to 4; a ComboStop
			// exit comes from StopCombo, which has already zeroed it.
			if (transition.Trigger == FeverTrigger.TimeUp)
			{
				_feverPercent /= 2;
			}
		}

		protected void OnStateTransitioned(Stateless.StateMachine<FeverState, FeverTrigger>.Transition transition)
		{
			Logger.LogFormat("fever state change: old={0}, new={1}, trigger={2}", transition.Source,
				transition.Destination, transition.Trigger);
			// Self-transitions are logged but not reported to listeners.
			if (transition.Source == transition.Destination)
			{
				return;
			}
			if (OnFeverStateChange != null)
			{
				OnFeverStateChange(this, transition.Destination, transition.Trigger);
			}
		}
	}
}
