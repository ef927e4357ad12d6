// Stand-in for the save data of the SimpleRpgCamera asset's save additions: the camera's orbit.
using System;
using ProtoBuf;

/// <summary>
/// A saved camera orbit: angles in degrees and distance to the target.
/// </summary>
[Serializable][ProtoContract]
public class SimpleRpgCameraSaveData
{
    [ProtoMember(1)]
    public float yaw;

    [ProtoMember(2)]
    public float pitch;

    [ProtoMember(3)]
    public float distance;
}
