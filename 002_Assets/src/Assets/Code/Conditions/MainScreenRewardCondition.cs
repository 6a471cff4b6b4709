using UnityEngine;

namespace Assets.Code.Conditions
{
    /// <summary>
    /// The main screen offers its rewarded video at first and then again three minutes (real time) after the last reward.
    /// </summary>
    public class MainScreenRewardCondition : BaseCondition
    {
        private const float WaitSeconds = 180f;

        private bool _isRewarded;
        private float _rewardTime;

        public override void ResetCondition()
        {
            _isRewarded = true;
            _rewardTime = Time.realtimeSinceStartup;
        }

        public override bool CheckCondition()
        {
            return !_isRewarded || Time.realtimeSinceStartup - _rewardTime >= WaitSeconds;
        }
    }
}
