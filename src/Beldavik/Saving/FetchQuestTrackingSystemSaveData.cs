/*
 * Wraps the list of FetchQuestTracker objects saved for fetch quest tracking.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class FetchQuestTrackingSystemSaveData
    {
		[ProtoMember(1)]
		public List<FetchQuestTracker> trackers;
	}
}
