/// <summary>
/// The player's horse, while one is summoned.
/// </summary>
public static class HorseManager
{
    public static Horse LoadedHorse { get; set; }
}
