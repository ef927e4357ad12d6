/*
 * Component save data for a collider's settings; protobuf tags 1 to 7 identify each field in the
 * saved bytes and must not be renumbered.
 */
using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class ColliderSaveData : ComponentStorage
    {
		[ProtoMember(1)]
		public bool enabled;

		[ProtoMember(2)]
		public bool isTrigger;

		[ProtoMember(3)]
		public Vector3 center;

		[ProtoMember(4)]
		public Vector3 size;

		[ProtoMember(5)]
		public float radius;

		[ProtoMember(6)]
		public int direction;

		[ProtoMember(7)]
		public float height;
	}
}
