/// <summary>
/// Which list the weapon window shows: guns (main and sub slot) or grenades.
/// </summary>
public enum WeaponShownType
{
    Gun,
    Grenade,
}
