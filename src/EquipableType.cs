// The order is a guess; the item data names the values.
public enum EquipableType
{
    Fists,
    Sword,
    Bow,
    Staff,
    SpellBook,
    Rifle,
    Melee,
    Torso,
    Helmet,
    Trousers,
    Boots,
    Gloves,
    Shoulders,
    Shield,
    Quiver,
    Neckless
}
