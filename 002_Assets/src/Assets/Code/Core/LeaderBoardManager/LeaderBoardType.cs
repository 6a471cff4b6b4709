namespace Assets.Code.Core.LeaderBoardManager
{
    /// <summary>
    /// The boards: one per game mode (in PlayLevelType's order), then the same three for today only (mode + 3).
    /// </summary>
    public enum LeaderBoardType
    {
        Classic,
        Timing,
        Skeet,
        ClassicToday,
        TimingToday,
        SkeetToday,
    }
}
