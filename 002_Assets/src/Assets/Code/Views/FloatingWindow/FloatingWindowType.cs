namespace Assets.Code.Views.FloatingWindow
{
    /// <summary>
    /// The background of a floating prompt: green for good news, red for a failure, none over the game.
    /// </summary>
    public enum FloatingWindowType
    {
        Green,
        Red,
        Transparent,
    }
}
