using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// Whether a quest item lying in the world has been taken.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class LootItemSaveData : ComponentStorage
    {
        [ProtoMember(1)]
        public bool hasBeenLooted;
    }
}
