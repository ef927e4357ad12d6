using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// Base of the saved state of one component. Subtype tags are written into saved data, so a
    /// number must never change or be reused.
    /// </summary>
    [System.Serializable]
    [ProtoContract]
    [ProtoInclude(10, typeof(ColliderSaveData))]
    [ProtoInclude(11, typeof(DynamicCharacterSpawnSaveData))]
    [ProtoInclude(12, typeof(ItemContainerSaveData))]
    [ProtoInclude(13, typeof(ItemShopSaveData))]
    [ProtoInclude(14, typeof(LockedDoorSaveData))]
    [ProtoInclude(15, typeof(PickupLootSaveData))]
    [ProtoInclude(16, typeof(LootItemSaveData))]
    [ProtoInclude(20, typeof(TransformSaveData))]
    public abstract class ComponentStorage
    {
        /// <summary>
        /// The pass this state was saved in.
        /// </summary>
        [ProtoMember(1)]
        public SavePass savePass;
    }
}
