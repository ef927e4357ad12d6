using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
	[System.Serializable][ProtoContract]
	public class HorseSwimmingSaveData
	{
		// Water volume that the horse is in or in contact with.
		[ProtoMember(1)]
		public string waterVolumeID;

		// Desired depth of the horse.
		[ProtoMember(2)]
		public float desiredDepth;
	}
}
