/// <summary>
/// The weapons a skill accepts, as a mask. Any (no flag) accepts every weapon.
/// </summary>
[System.Flags]
public enum WeaponType
{
    Any = 0,
    Sword = 1,
    TwoHandedSword = 2,
    DualWieldSword = 4,
    Bow = 8,
    Rifle = 16,
    SpellBook = 32,
    Staff = 64,
    Shield = 128
}
