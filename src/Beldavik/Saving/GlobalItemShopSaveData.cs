/*
 * Protobuf record for a shop with a current tier, an item count per tier and its item stacks;
 * PlayerDataCollector fills it from GemItemShop.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class GlobalItemShopSaveData
    {
        [ProtoMember(1)]
        public int[] itemCountPerTier;

        [ProtoMember(2)]
        public List<ItemStack> items;
        
        [ProtoMember(3)]
        public int currentTier;
    }
}
