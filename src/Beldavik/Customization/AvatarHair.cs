using System;

namespace Beldavik.Customization
{
	/// <summary>
	/// A hair or beard choice: a mesh slot and a stubble slot, each with its overlay.
	/// </summary>
	[Serializable]
	public class AvatarHair
	{
		public AvatarSlot hairSlot;
		
		public AvatarSlot stubbleSlot;
		
		public AvatarOverlay hairOverlay = new AvatarOverlay ();
		
		public AvatarOverlay stubbleOverlay = new AvatarOverlay ();
		
		/// <summary>
		/// Slots are shared by reference; the overlays are copied.
		/// </summary>
		public static AvatarHair Copy (AvatarHair source)
		{
			AvatarHair copy = new AvatarHair ();
			Copy (source, copy);
			return copy;
		}
		
		public static void Copy (AvatarHair source, AvatarHair destination)
		{
			destination.hairSlot = source.hairSlot;
			destination.stubbleSlot = source.stubbleSlot;
			AvatarOverlay.Copy (source.hairOverlay, destination.hairOverlay);
			AvatarOverlay.Copy (source.stubbleOverlay, destination.stubbleOverlay);
		}
	}
}
