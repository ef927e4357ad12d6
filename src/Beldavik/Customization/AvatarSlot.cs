using UnityEngine;
using UMA;

namespace Beldavik.Customization
{
	/// <summary>
	/// An avatar part: a UMA mesh slot with its overlays. A slot without a mesh only adds its
	/// overlays to the slot named in inheritOverlaysFrom. Dependencies are built after it.
	/// </summary>
	public class AvatarSlot : ScriptableObject
	{
		public SlotDataAsset umaSlotData;
		
		public AvatarOverlay[] overlays = new AvatarOverlay[0];
		
		public AvatarSlot inheritOverlaysFrom;
		
		public AvatarSlot[] dependencies = new AvatarSlot[0];
	}
}
