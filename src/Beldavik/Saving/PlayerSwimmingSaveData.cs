using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// The water volume the player is swimming in, by its object's name.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class PlayerSwimmingSaveData
    {
        [ProtoMember(1)]
        public string waterVolumeID;
    }
}
