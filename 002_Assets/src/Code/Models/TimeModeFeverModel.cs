/*
 * Tracks combo and fever timing for a time-based mode with a Stateless state machine over Initial,
 * Normal and Fever. Adding a combo enters Normal and restarts a half-second window, which Update
 * counts down each frame before firing TimeUp. TimeUp in Normal reports the finished combo, while
 * enough combos move into Fever. Leaving Fever raises the combo count needed for the next fever,
 * capped at a configured maximum.
 */
using Assets.Code.Utils;
using Assets.Code.Models;
using Code.Settings;
using Code.Settings.PlayerData;
using Code.TemplateData;
using Stateless;
using UnityEngine;

namespace Code.Models
{
    public class TimeModeFeverModel : FeverModel
    {
        public TimeModeFeverModel()
        {

        }

        protected override void ResetStateMachine()
        {
            // A new machine always starts in Initial, so any state from the old machine is
            // dropped.
            _machine = new StateMachine<FeverState, FeverTrigger>(FeverState.Initial);

            _machine.Configure(FeverState.Initial).Ignore(FeverTrigger.ComboStop)
                .Permit(FeverTrigger.ComboEnough, FeverState.Fever).Permit(FeverTrigger.AddCombo, FeverState.Normal);

            // in this level, combo lasting between two combo time
            _machine.Configure(FeverState.Normal).OnEntry(OnNormalEntry)
                .Permit(FeverTrigger.ComboEnough, FeverState.Fever).Permit(FeverTrigger.ComboStop, FeverState.Initial)
                .PermitReentry(FeverTrigger.TimeUp).PermitReentry(FeverTrigger.AddCombo);

            _machine.Configure(FeverState.Fever).OnEntry(OnFeverEnter)
                .OnExit(OnFeverExit).Ignore(FeverTrigger.ComboEnough).Ignore(FeverTrigger.AddCombo)
                .Permit(FeverTrigger.ComboStop, FeverState.Initial).Permit(FeverTrigger.TimeUp, FeverState.Initial);

            // enable observer
            _machine.OnTransitioned(OnStateTransitioned);
        }

        public override void Update()
        {
            // No timer runs in Initial, so TimeUp can only come from Normal or Fever.
            if (State != FeverState.Initial)
            {
                _feverTime -= Time.deltaTime;
                if (_feverTime < 0)
                {
                    _machine.Fire(FeverTrigger.TimeUp);
                }
            }
        }

        private void OnNormalEntry(StateMachine<FeverState, FeverTrigger>.Transition transition)
        {
            Logger.LogFormat("time mode normal state, trigger={0}", transition.Trigger);
            switch (transition.Trigger)
            {
                case FeverTrigger.AddCombo:
                {
                    if (transition.Source == FeverState.Initial)
                    {
                        // new start a combo
                        Logger.LogFormat("time mode combo start");
                    }
                    // Each added combo resets the window to half a second, so at 60 frames per
                    // second about 30 frames without a combo end it.
                    _feverTime = 0.5f;
                    break;
                }

                case FeverTrigger.TimeUp:
                {
                    OnComboFinish();
                    break;
                }
            }
        }

        private void OnComboFinish()
        {
            Logger.LogFormat("time mode combo finish, combo={0}", _comboCount);
            // A single hit is not reported as a combo.
            if (_comboCount > 1)
            {
                // The position is divided by the combo count, so three hits summing to (3,6,0) are
                // reported at (1,2,0).
                GameController.Instance.MyGameViewer.OnCombo(ItemGenerator.Instance.LastDestroyItemPos/_comboCount, _comboCount, 0);
            }
            ItemGenerator.Instance.LastDestroyItemPos = Vector3.zero;
            StopCombo();
        }

        private void OnFeverEnter(StateMachine<FeverState, FeverTrigger>.Transition transition)
        {
            StartFeverTime();
        }

        private void OnFeverExit(StateMachine<FeverState, FeverTrigger>.Transition transition)
        {
            _feverCombo = 0;

            // With 10 needed, an increment of 2 and a maximum of 11, the sum of 12 is clamped to
            // 11.
            FeverNeedComboCount += _feverConfig.FeverNeedComboCountAdd;
            if (FeverNeedComboCount > _feverConfig.FeverNeedComboCountMax)
            {
                FeverNeedComboCount = _feverConfig.FeverNeedComboCountMax;
            }

            // Running out of fever time halves the percent, for example 80 to 40, while a
            // ComboStop exit keeps it.
            if (transition.Trigger == FeverTrigger.TimeUp)
            {
                // decrease fever percent
                _feverPercent /= 2;
            }
        }
    }
}
