namespace Assets.Code.Core
{
    /// <summary>
    /// Where the rewarded video is: nothing known yet, loaded, playing, its reward earned, closed.
    /// </summary>
    public enum RewardVideoState
    {
        AdUnHandle,
        AdLoaded,
        AdStartPlaying,
        AdRewarded,
        AdClosed,
    }
}
