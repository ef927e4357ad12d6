using UnityEngine;

/// <summary>
/// A character that follows the player as a companion.
/// </summary>
public interface ICompanionNPC
{
    /// <summary>
    /// Where the companion keeps to, in the player's local space.
    /// </summary>
    Vector3 FollowOffset { get; }
}
