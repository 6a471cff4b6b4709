namespace Assets.Code.Core
{
    /// <summary>
    /// How a purchase in the app store ended.
    /// </summary>
    public enum IAPState
    {
        Success,
        Failed,
    }
}
