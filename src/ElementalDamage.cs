/// <summary>
/// The four elements, matching the Fire, Ice, Earth and Lightning damage stats.
/// </summary>
public enum ElementalDamage
{
    Fire,
    Ice,
    Earth,
    Lightning
}
