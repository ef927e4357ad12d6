/// <summary>
/// Names a stat in the inventory screen's stat list; the stat data refers to the values by name.
/// </summary>
// The values are a guess: no caller names one, so they follow the stats a character shows.
public enum CharacterStatID
{
    AttackPower,
    SpellPower,
    Armor,
    MagicResistance,
    MaxHealth,
    MaxEnergy,
    HealthRegenRate,
    EnergyRegenRate,
    CriticalChance,
    CriticalDamage,
    BlockReduction,
    AttackSpeed,
    LifeOnHit,
    StaggerChance,
    StunResistance,
    StaggerResistance,
    PoisonResistance,
    FireDamage,
    IceDamage,
    EarthDamage,
    LightningDamage,
    FireResistance,
    IceResistance,
    EarthResistance,
    LightningResistance
}
