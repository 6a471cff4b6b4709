/*
 * Maps the game's gold source names to the analytics SDK's bonus sources, and task types to source
 * names. GetBonusSource falls back to Source1 for a null or unknown name. GetTaskTypeSource builds
 * a "task_N" name for an unmapped type, so every task reward still has a source to report.
 */
using System.Collections.Generic;
using Umeng;

namespace Assets.Code.Utils.Statistics
{
    /// <summary>
    /// Where gold comes from: the source names the game passes to Inventory.Add and the analytics codes of GA.Bonus.
    /// </summary>
    public static class ItemSource
    {
        private const string PlayGame = "play_game";
        private const string Ads = "ads";
        private const string DailyTask = "daily_task";
        private const string FreeGift = "free_gift";
        private const string AchieveReward = "achieve_reward";
        private const string LoginGift = "login_gift";
        private const string Share = "share";
        private const string RedeemCode = "redeem_code";
        /// <summary>
        /// Pay and PayReturn both map to Source10 in the table below, so analytics reports them
        /// under one code.
        /// </summary>
        private const string Pay = "pay";
        private const string PayReturn = "pay_return";

        // other sources count as the SDK's first source (given by the game)
        private static readonly Dictionary<string, GA.BonusSource> BonusSources = new Dictionary<string, GA.BonusSource>
        {
            { PlayGame, GA.BonusSource.Source2 },
            { Ads, GA.BonusSource.Source3 },
            { DailyTask, GA.BonusSource.Source4 },
            { FreeGift, GA.BonusSource.Source5 },
            { AchieveReward, GA.BonusSource.Source6 },
            { LoginGift, GA.BonusSource.Source7 },
            { Share, GA.BonusSource.Source8 },
            { RedeemCode, GA.BonusSource.Source9 },
            { Pay, GA.BonusSource.Source10 },
            { PayReturn, GA.BonusSource.Source10 },
        };

        // by TaskInfoTemplate.Type: 1 daily task, 2 free gift, 3 achievement
        private static readonly Dictionary<int, string> TaskTypeSources = new Dictionary<int, string>
        {
            { 1, DailyTask },
            { 2, FreeGift },
            { 3, AchieveReward },
        };

        public static GA.BonusSource GetBonusSource(string source)
        {
            GA.BonusSource bonusSource;
            // The null check comes first because Dictionary.TryGetValue throws on a null key. For
            // example, "share" gives Source8, while null or an unlisted name gives Source1.
            if (source == null || !BonusSources.TryGetValue(source, out bonusSource))
            {
                return GA.BonusSource.Source1;
            }
            return bonusSource;
        }

        public static string GetTaskTypeSource(int taskType)
        {
            string source;
            // Types outside 1 to 3 still get a name. For example, 4 gives "task_4", which
            // GetBonusSource then reports as Source1.
            if (!TaskTypeSources.TryGetValue(taskType, out source))
            {
                return "task_" + taskType;
            }
            return source;
        }
    }
}
