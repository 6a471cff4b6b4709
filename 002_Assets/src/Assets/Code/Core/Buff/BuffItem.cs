/*
 * Timed effect whose countdown starts at MaxDuration on OnAdd and shrinks with each UpdateBuff,
 * firing OnRemoveCallback once when it drops below zero or when OnRemove is called directly.
 */
using System;
using UnityEngine;

namespace Assets.Code.Core.Buff
{
    public class BuffItem
    {
        public object Type;
        public float MaxDuration;
        public object value1;

        private float _currentLeftTime = 0f;
        private bool _isRemoved;
        public event Action<BuffItem> OnAddCallback;
        public event Action<BuffItem> OnRemoveCallback;

        public void OnAdd()
        {
            _currentLeftTime = MaxDuration;
            _isRemoved = false;
            Logger.Log("buff on add" + _currentLeftTime + " value " + value1);
            if (OnAddCallback != null)
            {
                OnAddCallback(this);
            }
        }

        public void OnRemove()
        {
            // The flag makes removal fire once; only OnAdd clears it.
            if (!_isRemoved)
            {
                _isRemoved = true;
                Logger.Log("buff on remove" + _currentLeftTime);
                if (OnRemoveCallback != null)
                {
                    OnRemoveCallback(this);
                }
            }

        }

        public void UpdateBuff(float time)
        {
            _currentLeftTime -= time;
            // Strictly below zero: MaxDuration 3 with 1-second updates reaches 0 on the third call
            // and is removed on the fourth.
            if (_currentLeftTime < 0)
            {
                OnRemove();
            }
        }

        /// <summary>
        /// Refreshes time and value from another buff without firing OnAddCallback.
        /// </summary>
        public void Reset(BuffItem b)
        {
            _currentLeftTime = b.MaxDuration;
            value1 = b.value1;

        }
    }
}
