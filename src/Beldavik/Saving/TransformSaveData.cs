using UnityEngine;
using ProtoBuf;

namespace Beldavik.Saving
{
    /// <summary>
    /// A transform's local position, rotation and scale.
    /// </summary>
    [System.Serializable][ProtoContract]
    public class TransformSaveData : ComponentStorage
    {
        [ProtoMember(1)]
        public Vector3 localPosition;

        [ProtoMember(2)]
        public Quaternion localRotation;

        [ProtoMember(3)]
        public Vector3 localScale;
    }
}
