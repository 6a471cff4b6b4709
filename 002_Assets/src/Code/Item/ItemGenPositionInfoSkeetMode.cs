namespace Code.Item
{
    /// <summary>
    /// Where the skeet mode's current wave throws from (kept by SkeetLevelModel).
    /// </summary>
    public class ItemGenPositionInfoSkeetMode
    {
    }
}
