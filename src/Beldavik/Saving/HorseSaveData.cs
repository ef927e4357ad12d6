/*
 * Records one horse's position, rotation, scene name and resource path string, plus optional
 * swimming state under tag 5.
 */
using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
	[System.Serializable][ProtoContract]
	public class HorseSaveData
	{
		[ProtoMember(1)]
		public Vector3 position;

		[ProtoMember(2)]
		public Quaternion rotation;

		[ProtoMember(3)]
		public string resourcePath;

		[ProtoMember(4)]
		public string sceneName;

		[ProtoMember(5)]
		public HorseSwimmingSaveData swimmingSaveData;
    }
}
