namespace Assets.Code.Core.LeaderBoardManager
{
    /// <summary>
    /// One line of a board: the rank counted from the first line of its page, the player's full name
    /// (nickname and uid) and the nickname shown, the score and the gun it was made with.
    /// </summary>
    public class Score
    {
        public int rank;
        public int score;
        public string playerName;
        public string displayName;
        public ScoreExtraInfo Extra;
    }
}
