namespace Assets.Code.Core.LeaderBoardManager
{
    /// <summary>
    /// What a leaderboard score carries besides the score: the gun it was made with.
    /// </summary>
    public class ScoreExtraInfo
    {
        public int GunId;
    }
}
