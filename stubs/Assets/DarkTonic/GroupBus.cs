// Stand-in for Master Audio's bus (DarkTonic): a named volume shared by the groups routed to it.
namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// Stand-in API: a bus of the MasterAudio manager.
    /// </summary>
    [System.Serializable]
    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
    }
}
