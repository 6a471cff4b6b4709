/// <summary>
/// A gun or grenade in the weapon window: owned and not in the slot, in the slot, or still locked by its unlock condition.
/// </summary>
public enum WeaponStatus
{
    NotUsed,
    Using,
    NotOwnedByCondition,
}
