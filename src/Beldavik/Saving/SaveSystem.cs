namespace Beldavik.Saving
{
    /// <summary>
    /// Where the game's state is kept: flags kept with the player's account, and the appearance
    /// chosen for each class in this session.
    /// </summary>
    public static class SaveSystem
    {
        private static readonly CloudStorage s_cloudStorage = new CloudStorage();
        private static readonly SessionData s_session = new SessionData();

        /// <summary>
        /// Flags kept with the player's account (unlocked classes, world-map keys).
        /// </summary>
        public static CloudStorage CloudStorage
        {
            get { return s_cloudStorage; }
        }

        public static SessionData Session
        {
            get { return s_session; }
        }
    }
}
