using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// Whether a pickup (gold or an item) has been taken.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class PickupLootSaveData : ComponentStorage
    {
        [ProtoMember(1)]
        public bool hasBeenLooted;
    }
}
