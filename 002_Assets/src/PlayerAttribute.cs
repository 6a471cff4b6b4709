/// <summary>
/// The player's attributes: base values, upgrades, skills and buffs add up per attribute.
/// </summary>
public enum PlayerAttribute
{
    Hp,
    AmmunitionCount,
    GrenadeCount,
    ReloadSpeedExtraPercent,
    ShootSpeedIncreasePercent,
    BulletDamagePercent,
    SupplyPackageProbabilityPercent,
    CriticalHitExtraPercent,
    Penetration,
    GoldGainDouble,
    DecreaseBombProbabilityPercent,
    HasOpticalSight,
    BulletSpeedPercent,
    BulletSizeMultiple,
}
