// Stand-in for UMA's SlotData: one mesh part of a built avatar with its overlay list.
using System.Collections.Generic;

namespace UMA
{
	public class SlotData
	{
		public readonly SlotDataAsset asset;

		List<OverlayData> m_overlayList = new List<OverlayData> ();

		public SlotData (SlotDataAsset asset)
		{
			this.asset = asset;
		}

		public void SetOverlayList (List<OverlayData> overlayList)
		{
			m_overlayList = overlayList;
		}

		/// <summary>The overlay at the index, or null past the end of the list.</summary>
		public OverlayData GetOverlay (int index)
		{
			return index >= 0 && index < m_overlayList.Count ? m_overlayList[index] : null;
		}
	}
}
