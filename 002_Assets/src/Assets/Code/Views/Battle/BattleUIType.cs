namespace Assets.Code.Views.Battle
{
    /// <summary>
    /// What the battle window shows: the pause menu, the reborn offer, the result, or the result with a new best score.
    /// </summary>
    public enum BattleUIType
    {
        PauseType,
        RebornType,
        TipsType,
        NewScoreType,
    }
}
