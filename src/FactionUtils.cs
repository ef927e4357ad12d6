/// <summary>
/// Faction questions that need no settings asset.
/// </summary>
public static class FactionUtils
{
    /// <summary>
    /// Prey are hunted but never fight back, so the player never targets them on its own.
    /// </summary>
    public static bool IsPrey(Faction faction)
    {
        return faction == Faction.Prey;
    }
}
