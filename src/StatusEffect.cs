/// <summary>
/// Damage over time; the elemental ones are resisted by the matching element, Poisoned by poison
/// resistance.
/// </summary>
public enum StatusEffect
{
    Burning,
    Frozen,
    Shattered,
    Shocked,
    Poisoned
}
