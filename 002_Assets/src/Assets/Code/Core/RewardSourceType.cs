namespace Assets.Code.Core
{
    /// <summary>
    /// What a rewarded video is watched for: a gun's video unlock, the start screen's gold, a reborn, the result screen's extra coins.
    /// </summary>
    public enum RewardSourceType
    {
        WeaponScene,
        MainScene,
        RebornReward,
        ExtraReward,
    }
}
