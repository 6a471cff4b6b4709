/// <summary>
/// Carries a single public integer, TargetId, that callers set and read directly.
/// </summary>
public class WeaponViewContext
{
    public int TargetId;
}
