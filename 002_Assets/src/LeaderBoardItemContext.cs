/*
 * Plain holder for one leaderboard row, built either empty or from a Score whose rank is offset by
 * the row's list position.
 */
using Assets.Code.Core;
using Assets.Code.Core.LeaderBoardManager;

    public class LeaderBoardItemContext
    {
        public int Rank;
        public int Score;
        public string Name;

        public ScoreExtraInfo Extra;

        public LeaderBoardItemContext()
        {
        }

        public LeaderBoardItemContext(Score item, int listPos
            )
        {
            // The rank is the score's rank plus listPos, so rank 3 at listPos 10 shows as 13.
            Rank = item.rank + listPos;
            Name = item.displayName;
            Score = item.score;
            Extra = item.Extra;
        }
    }
