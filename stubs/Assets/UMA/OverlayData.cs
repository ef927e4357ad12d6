// Stand-in for UMA's OverlayData: one texture layer on a slot, with its tint.
using UnityEngine;

namespace UMA
{
	public class OverlayData
	{
		public readonly OverlayDataAsset asset;
		public readonly OverlayColorData colorData = new OverlayColorData ();

		public OverlayData (OverlayDataAsset asset)
		{
			this.asset = asset;
		}
	}

	public class OverlayColorData
	{
		public Color color = Color.white;
	}
}
