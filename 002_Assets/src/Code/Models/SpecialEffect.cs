/*
 * Keeps an on/off flag and raises EffectChangeEvent with the new value each time IsOn actually
 * changes.
 */
using UnityEngine;
namespace Code.Models
{
    /// <summary>
    /// Set`IsOn` to notify changes
    /// </summary>
    public class SpecialEffect
    {
        public event System.Action<bool> EffectChangeEvent;
        private bool _isOn;

        public bool IsOn
        {
            get { return _isOn; }
            set
            {
                // Assigning the current value returns early, so setting true twice notifies only
                // once.
                if (_isOn == value)
                    return;
                _isOn = value;
                InvokeEffectChangeEvent();
            }
        }

        private void InvokeEffectChangeEvent()
        {
            // The event is null when nobody has subscribed.
            if (EffectChangeEvent != null)
            {
                EffectChangeEvent(_isOn);
            }
        }
    }
}
