/// <summary>
/// The UI's sounds.
/// </summary>
public enum SoundType
{
    NormalSound,
    PurchaseSound,
    InsufficientSound,
    EquipSound,
    UpgradeSound,
}
