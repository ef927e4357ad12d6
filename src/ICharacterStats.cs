/// <summary>
/// Read-only view of a character's final stats, as Character.Stats hands it out. Only
/// RPGUtils.CalculateStats and buffs write them, through CharacterStats.
/// </summary>
public interface ICharacterStats
{
    IntRange PhysicalDamage { get; }
    IntRange MagicalDamage { get; }
    int AttackPower { get; }
    int SpellPower { get; }
    int Armor { get; }
    int MagicResistance { get; }
    int MaxHealth { get; }
    int MaxEnergy { get; }
    int CriticalChance { get; }
    int CriticalDamage { get; }
    int BlockReduction { get; }
    int LifeOnHit { get; }
    int StaggerChance { get; }
    int StaggerResistance { get; }
    int PoisonResistance { get; }
    int FireDamage { get; }
    int IceDamage { get; }
    int EarthDamage { get; }
    int LightningDamage { get; }
    int FireResistance { get; }
    int IceResistance { get; }
    int EarthResistance { get; }
    int LightningResistance { get; }
    float DamageMultiplier { get; }
}
