namespace Beldavik.Saving
{
    /// <summary>
    /// The kind of save being collected. A component names the passes it takes part in as a mask.
    /// </summary>
    [System.Flags]
    public enum SavePass
    {
        /// <summary>
        /// A full save of the running game; the player's position is kept too.
        /// </summary>
        Active = 1,

        /// <summary>
        /// The state kept in memory while another scene loads (fast travel, a split scene unloading);
        /// the player's position is not kept.
        /// </summary>
        Preserve = 2
    }
}
