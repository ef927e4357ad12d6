/// <summary>
/// The player's horse, while one is summoned.
/// </summary>
public static class HorseManager
{
    public static Horse LoadedHorse { get; set; }

    /// <summary>
    /// Set while a mount is equipped: the horse can be summoned only then.
    /// </summary>
    public static bool AllowHorseSummoning { get; set; }
}
