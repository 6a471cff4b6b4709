/*
 * Holds one weapon's display, unlock and stat data for a list item; IconPath and ModelPath choose
 * the locked or unlocked asset from Status.
 */
using Code.TemplateData;

public class WeaponItemContext
{
    public WeaponShownType ShownType;
    public int PosId;
    public int ItemId;
    public string Name;
    public string LockedIconPath;
    public string UnlockedIconPath;
    public WeaponStatus Status;

    public UnlockType UnlockType;
    public int UnlockValue;
    public int UnlockValue2;

    public int Attack;
    public int Speed;
    public int Stable;
    public int ReloadTime;
    public int ClipSize;
    public int Penetration;

    public string UnlockedModelPath;
    public string LockedModelPath;

    public string SpecialSkill;

    public int SaleDiscount;

    public string IconPath
    {
        get
        {
            // Only NotOwnedByCondition uses the locked icon; any other status shows the unlocked
            // one.
            if (Status == WeaponStatus.NotOwnedByCondition)
            {
                return LockedIconPath;
            }
            return UnlockedIconPath;
        }
    }

    public string ModelPath
    {
        get
        {
            // Uses the same rule as IconPath, so the icon and the model always agree on whether
            // the weapon shows as locked or unlocked.
            if (Status == WeaponStatus.NotOwnedByCondition)
            {
                return LockedModelPath;
            }
            return UnlockedModelPath;
        }
    }
}
