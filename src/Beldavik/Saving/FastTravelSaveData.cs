/*
 * Saves unlocked fast travel points as integers under protobuf tag 1.
 */
using System.Collections.Generic;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class FastTravelSaveData
    {
		[ProtoMember(1)]
		public List<int> unlockedFastTravelPoints;
	}
}
