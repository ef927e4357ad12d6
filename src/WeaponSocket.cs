/*
 * Serializable named position and rotation offsets used by equipable items' weapon sockets.
 */
using UnityEngine;

[System.Serializable]
public class WeaponSocket
{
    public string name;
    public Vector3 positionOffset;
    public Vector3 rotationOffset;
}
