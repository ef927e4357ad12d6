/// <summary>
/// The quality grade shown beside an item's level.
/// </summary>
// The values are a plain guess: no caller names one.
public enum EquipmentTier
{
    Common,
    Rare,
    Epic,
    Legendary
}
