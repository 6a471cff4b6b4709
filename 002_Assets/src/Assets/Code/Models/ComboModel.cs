/*
 * Tracks a running combo count with a two-state Stateless machine. AddCombo raises the count and
 * enters or re-enters InCombo, which restarts a countdown that Update lowers each frame. When the
 * countdown runs out, or StopCombo is called, the machine returns to Initial and the count is
 * cleared. Reset must run before AddCombo or StopCombo, because only Reset builds the machine.
 */
using System;
using Stateless;
using UnityEngine;

namespace Assets.Code.Models
{
    public class ComboModel
    {
        public enum ComboState
        {
            Initial,
            InCombo,
        }

        public enum ComboTrigger
        {
            TimeUp,
            ComboStop,
            AddCombo,
        }

        public int ComboCount { get; private set; }

        /// <summary>
        /// Raised only when the state actually changes, not on re-entry.
        /// </summary>
        public event Action<ComboModel, StateMachine<ComboState, ComboTrigger>.Transition> OnComboStateChangeEvent;
       

        public event Action<ComboModel, int> OnComboStopEvent;

        private StateMachine<ComboState, ComboTrigger> _machine = null;

        /// <summary>
        /// Seconds allowed between additions before the combo times out.
        /// </summary>
        public float ComboStopTime;

        /// <summary>
        /// Seconds left in the current combo window.
        /// </summary>
        protected float _dueTime;


        public event Action<ComboModel, int> OnComboCountChangeEvent;

        private StateMachine<ComboState, ComboTrigger> CreateStateMachine()
        {
            var machine = new StateMachine<ComboState, ComboTrigger>(ComboState.Initial);

            // Triggers with no permitted transition, such as TimeUp or ComboStop while in Initial,
            // are ignored instead of throwing.
            machine.OnUnhandledTrigger((state, trigger) => { }
            );

            machine.Configure(ComboState.Initial)
                   .OnEntry(OnInitalEntry)
                   .Permit(ComboTrigger.AddCombo, ComboState.InCombo);

            machine.Configure(ComboState.InCombo)
                   .OnEntry(OnInComboEntry)
                   .PermitReentry(ComboTrigger.AddCombo)
                   .Permit(ComboTrigger.TimeUp, ComboState.Initial)
                   .Permit(ComboTrigger.ComboStop, ComboState.Initial);

            return machine;
        }

        private void OnInitalEntry(StateMachine<ComboState, ComboTrigger>.Transition transition)
        {
            // Every end of a combo, by timeout or by stop, zeroes the count here.
            ClearCombo();
        }

        public void Reset()
        {
            ClearCombo();
            // A new machine starts in Initial without running its entry action, so the count is
            // cleared explicitly first.
            _machine = CreateStateMachine();
            _machine.OnTransitioned(OnTransitionAction);
        }

        private void OnTransitionAction(StateMachine<ComboState, ComboTrigger>.Transition transition)
        {
            // Re-entry from AddCombo has the same source and destination, so it raises neither
            // event.
            if (transition.Source == transition.Destination) return;

            if (transition.Source == ComboState.InCombo && OnComboStopEvent != null)
            {
                OnComboStopEvent(this, ComboCount);
            }

            if (OnComboStateChangeEvent != null)
            {
                OnComboStateChangeEvent(this, transition);
            }
        }

        public void Update()
        {
            if (_machine != null && _machine.State == ComboState.InCombo)
            {
                // With ComboStopTime 1.5, the combo ends on the first frame after 1.5 seconds pass
                // with no AddCombo.
                _dueTime -= Time.deltaTime;
                if (_dueTime <= 0.0f)
                {
                    _machine.Fire(ComboTrigger.TimeUp);
                }
            }
        }

        public void AddCombo(int count = 1)
        {
            // The count rises before the trigger fires, so the entry action already sees the new
            // value.
            ComboCount += count;
            InvokeCountChange();
            _machine.Fire(ComboTrigger.AddCombo);
        }

        private void InvokeCountChange()
        {
            if (OnComboCountChangeEvent != null)
            {
                OnComboCountChangeEvent(this, ComboCount);
            }
        }

        public void StopCombo()
        {
            _machine.Fire(ComboTrigger.ComboStop);

        }

        void ClearCombo()
        {
            ComboCount = 0;
            InvokeCountChange();
        }

        protected virtual void OnInComboEntry(StateMachine<ComboState, ComboTrigger>.Transition transition)
        {
            _dueTime = ComboStopTime;

            Logger.LogFormat("reset combo stop due time={0}", _dueTime);
        }


    }
}
