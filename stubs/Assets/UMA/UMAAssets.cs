// Stand-in for UMA's asset types: a slot mesh, an overlay texture and a race. They hold no art here;
// an asset is known by its name.
using UnityEngine;

namespace UMA
{
	public class SlotDataAsset : ScriptableObject
	{
	}

	public class OverlayDataAsset : ScriptableObject
	{
	}

	public class RaceData : ScriptableObject
	{
	}
}
