/*
 * Names each way something can be unlocked, with explicit integer values fixing the numbering.
 */
namespace Code.TemplateData
{
    public enum UnlockType
    {
        AutoStored = 0,
        UnlockByGold = 1,
        UnlockByVideo = 2,
        UnlockByCash = 3,
        UnlockByPiece = 4,
        UnlockByWave = 5,
        UnlockBy7DayLogin = 6,
        UnlockBySingleGameScore = 7,
        UnlockByAccumulatedGameScore = 8,
    }
}
