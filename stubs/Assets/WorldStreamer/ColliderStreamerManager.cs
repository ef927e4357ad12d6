// Stand-in for World Streamer's ColliderStreamerManager: holds the player that collider-triggered streaming watches.
using UnityEngine;

/// <summary>
/// Knows the player, whose entering a streaming collider would load that collider's scene (the
/// game only hands the player over).
/// </summary>
public class ColliderStreamerManager : MonoBehaviour
{
    public Transform player;
}
