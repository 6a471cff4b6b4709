namespace Assets.Code.Views
{
    /// <summary>
    /// A day of the 7-day login gift: already received, to receive today, or not yet (or not again today).
    /// </summary>
    public enum RewardItemState
    {
        Received,
        CanReceive,
        CannotRecieve,
    }
}
