/*
 * Component save data for a shop: its page count and item stacks.
 */
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class ItemShopSaveData : ComponentStorage
    {
		// This contains actual storage data.
		[ProtoMember(1)]
		public int pageCount;

		[ProtoMember(2)]
		public ItemStack[] items;
	}
}
