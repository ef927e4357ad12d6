using UnityEngine;

/// <summary>
/// Sits on an avatar's model and names the transforms that weapons attach to and that aiming
/// turns.
/// </summary>
public class AvatarPrefabSettings : MonoBehaviour
{
    public Transform[] weaponSockets;
    public Transform[] aimTransforms;
}
