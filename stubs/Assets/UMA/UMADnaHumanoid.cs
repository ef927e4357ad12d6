// Stand-in for UMA's humanoid DNA: the body and face values the game reads, also reachable by index.
using System;

namespace UMA
{
	[Serializable]
	public class UMADnaHumanoid
	{
		// Only the values the game names; the index order is chosen here.
		public float breastSize = 0.5f;
		public float upperWeight = 0.5f;
		public float lowerWeight = 0.5f;
		public float waist = 0.5f;
		public float noseSize = 0.5f;
		public float noseInclination = 0.5f;
		public float jawsSize = 0.5f;
		public float mouthSize = 0.5f;
		public float height = 0.5f;

		public int Count => 9;

		public float GetValue (int index)
		{
			switch (index)
			{
				case 0: return breastSize;
				case 1: return upperWeight;
				case 2: return lowerWeight;
				case 3: return waist;
				case 4: return noseSize;
				case 5: return noseInclination;
				case 6: return jawsSize;
				case 7: return mouthSize;
				case 8: return height;
				default: throw new ArgumentOutOfRangeException (nameof (index));
			}
		}

		public void SetValue (int index, float value)
		{
			switch (index)
			{
				case 0: breastSize = value; break;
				case 1: upperWeight = value; break;
				case 2: lowerWeight = value; break;
				case 3: waist = value; break;
				case 4: noseSize = value; break;
				case 5: noseInclination = value; break;
				case 6: jawsSize = value; break;
				case 7: mouthSize = value; break;
				case 8: height = value; break;
				default: throw new ArgumentOutOfRangeException (nameof (index));
			}
		}
	}
}
