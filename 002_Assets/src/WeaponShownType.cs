/// <summary>
/// Which list the weapon window shows: guns (main and sub slot) or grenades. Neither is 0: a window that has shown
/// no list yet builds the first one it is asked for.
/// </summary>
public enum WeaponShownType
{
    Gun = 1,
    Grenade,
}
