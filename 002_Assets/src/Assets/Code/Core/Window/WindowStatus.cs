namespace Assets.Code.Core.Window
{
    /// <summary>
    /// The stages of a window, in order: up to Loading it is not loaded yet.
    /// </summary>
    public enum WindowStatus
    {
        None,
        Loading,
        Loaded,
        Closing,
        Closed,
    }
}
