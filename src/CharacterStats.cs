/// <summary>
/// A character's final stats. RPGUtils.CalculateStats resets them, assigns the core values from
/// the attributes, then buffs and gear add on top.
/// </summary>
public class CharacterStats : ICharacterStats
{
    public IntRange PhysicalDamage { get; set; }
    public IntRange MagicalDamage { get; set; }
    public int AttackPower { get; set; }
    public int AttackSpeed { get; set; }
    public int SpellPower { get; set; }
    public int Armor { get; set; }
    public int MagicResistance { get; set; }
    public int MaxHealth { get; set; }
    public int MaxEnergy { get; set; }
    public int HealthRegenRate { get; set; }
    public int EnergyRegenRate { get; set; }
    public int CriticalChance { get; set; }
    public int CriticalDamage { get; set; }
    public int BlockReduction { get; set; }
    public int LifeOnHit { get; set; }
    public int StaggerChance { get; set; }
    public int StunResistance { get; set; }
    public int StaggerResistance { get; set; }
    public int PoisonResistance { get; set; }
    public int FireDamage { get; set; }
    public int IceDamage { get; set; }
    public int EarthDamage { get; set; }
    public int LightningDamage { get; set; }
    public int FireResistance { get; set; }
    public int IceResistance { get; set; }
    public int EarthResistance { get; set; }
    public int LightningResistance { get; set; }
    /// <summary>
    /// Scales the final damage; buffs add to it, so it starts at 1.
    /// </summary>
    public float DamageMultiplier { get; set; }

    public CharacterStats()
    {
        Reset();
    }

    /// <summary>
    /// Sets every value to 0 and the damage multiplier to 1.
    /// </summary>
    public void Reset()
    {
        PhysicalDamage = new IntRange();
        MagicalDamage = new IntRange();
        AttackPower = 0;
        AttackSpeed = 0;
        SpellPower = 0;
        Armor = 0;
        MagicResistance = 0;
        MaxHealth = 0;
        MaxEnergy = 0;
        HealthRegenRate = 0;
        EnergyRegenRate = 0;
        CriticalChance = 0;
        CriticalDamage = 0;
        BlockReduction = 0;
        LifeOnHit = 0;
        StaggerChance = 0;
        StunResistance = 0;
        StaggerResistance = 0;
        PoisonResistance = 0;
        FireDamage = 0;
        IceDamage = 0;
        EarthDamage = 0;
        LightningDamage = 0;
        FireResistance = 0;
        IceResistance = 0;
        EarthResistance = 0;
        LightningResistance = 0;
        DamageMultiplier = 1f;
    }
}
