/*
 * Component save data holding whether a door is locked.
 */
using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
    [System.Serializable][ProtoContract]
    public class LockedDoorSaveData : ComponentStorage
    {
        [ProtoMember(1)]
        public bool isLocked;
	}
}
