namespace Assets.Code.Conditions
{
    /// <summary>
    /// What the conditions decide.
    /// </summary>
    public enum ConditionType
    {
        // the rewarded video sheet after a finished game
        AdsSheet,
        // the rewarded video button on the main screen
        MainScreenReward,
    }

    /// <summary>
    /// What the conditions count.
    /// </summary>
    public enum ConditionItemType
    {
        // a game ended: with a played rewarded video (true) or without (false)
        RewardPlayedType,
    }
}
