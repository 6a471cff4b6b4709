/// <summary>
/// An achievement in the achievement window: not reached, reached and its prize taken, or reached with the prize still to take.
/// </summary>
public enum AchievementItemState
{
    NotOwned,
    Owned,
    NewOwned,
}
