/// <summary>
/// Three weapon texture kinds, numbered 0 to 2 in declared order.
/// </summary>
public enum WeaponTextureType
{
    Normal,
    Black,
    Gold,
}
