using UnityEngine;

/// <summary>
/// A character that can be stunned and knocked down. Each Begin returns whether the effect took
/// hold; the matching End lifts it.
/// </summary>
public interface IStatusEffectHandler
{
    bool OnStunBegin(Character attacker);
    void OnStunEnd();
    /// <summary>
    /// awayFrom is the point the character is knocked away from.
    /// </summary>
    bool OnKnockDownBegin(Character attacker, Vector3 awayFrom);
    void OnKnockDownEnd();
}
