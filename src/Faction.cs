/// <summary>
/// The side a character is on. faction_settings lists which factions are allies or enemies.
/// </summary>
// The values are a plain guess: no caller names one.
public enum Faction
{
    Player,
    Companion,
    Villager,
    Bandit,
    Creature,
    Prey,
    Dragon
}
