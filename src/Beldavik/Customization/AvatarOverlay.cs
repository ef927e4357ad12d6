using System;
using UnityEngine;
using UMA;

namespace Beldavik.Customization
{
	/// <summary>
	/// One UMA overlay chosen for an avatar part, with how it is tinted.
	/// </summary>
	[Serializable]
	public class AvatarOverlay
	{
		// Order chosen here; nothing stores the values as numbers.
		public enum OverlayType
		{
			Color,
			Texture
		}
		
		public OverlayDataAsset umaOverlay;
		
		public OverlayType overlayType;
		
		public Color color = Color.white;
		
		public static AvatarOverlay Copy (AvatarOverlay source)
		{
			AvatarOverlay copy = new AvatarOverlay ();
			Copy (source, copy);
			return copy;
		}
		
		public static void Copy (AvatarOverlay source, AvatarOverlay destination)
		{
			destination.umaOverlay = source.umaOverlay;
			destination.overlayType = source.overlayType;
			destination.color = source.color;
		}
	}
}
