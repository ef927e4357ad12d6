using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class InventorySaveData
    {
		// Contains stores primary data.
		[ProtoMember(1)]
		public int gold;				// Amount of gold which the player has.

		// Contains items that player owns.
		[ProtoMember(2)]
		public int usableItemPageCount;				// Number of inventory pages for usable items.

		[ProtoMember(3)]
		public int equipableItemPageCount;			// Number of inventory pages for equipable items.

		[ProtoMember(4)]
		public ItemStack[] usableItems;             // Usbale items that the player has.

		[ProtoMember(5)]
		public ItemStack[] equipableItems;          // Equipable items that the player has.
	}
}
