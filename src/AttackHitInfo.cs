using UnityEngine;

/// <summary>
/// What a hit script knows about one hit; passed to the damage formulas, hitboxes and the
/// "OnHitByAttack" message.
/// </summary>
public struct AttackHitInfo
{
    public Character attacker;
    public Vector3 position;
    public Quaternion rotation;
    public bool canStagger;
    public bool canBeBlocked;
    public AttackDirection direction;
}
