/// <summary>
/// The two kinds of non-elemental damage: physical is reduced by armor, magical by magic resistance.
/// </summary>
public enum AttackType
{
    Physical,
    Magical
}
