/// <summary>
/// What the level adds to every item it throws.
/// </summary>
public class ItemGenerateExtraInfo
{
    public int ExtraHp;
}
