namespace Assets.Code.Core
{
    /// <summary>
    /// The ads network in use.
    /// </summary>
    public enum AdsSourceType
    {
        Admob,
    }
}
