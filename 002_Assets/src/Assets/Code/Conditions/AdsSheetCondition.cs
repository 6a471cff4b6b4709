using System;

namespace Assets.Code.Conditions
{
    /// <summary>
    /// The sheet shows at every third game in a row that ends without a rewarded video; playing one starts the count over.
    /// </summary>
    public class AdsSheetCondition : BaseCondition
    {
        private const int GamesPerSheet = 3;

        private int _gamesWithoutReward;

        public override void InitConditions()
        {
            _condition[ConditionItemType.RewardPlayedType] = OnRewardPlayed;
        }

        public override void ResetCondition()
        {
            _gamesWithoutReward = 0;
        }

        public override bool CheckCondition()
        {
            return _gamesWithoutReward > 0 && _gamesWithoutReward % GamesPerSheet == 0;
        }

        private void OnRewardPlayed(object isPlayed)
        {
            if (Convert.ToBoolean(isPlayed))
            {
                _gamesWithoutReward = 0;
            }
            else
            {
                _gamesWithoutReward++;
            }
        }
    }
}
