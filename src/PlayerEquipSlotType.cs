/// <summary>
/// The slots of a player class: gear, two usable slots and the mount.
/// </summary>
// The order is a guess.
public enum PlayerEquipSlotType
{
    Weapon,
    QuickSwapWeapon,
    Torso,
    Helmet,
    Trousers,
    Boots,
    Gloves,
    Shoulders,
    Shield,
    Quiver,
    Neckless,
    Ring,
    PrimaryUsable,
    SecondaryUsable,
    Mount
}
