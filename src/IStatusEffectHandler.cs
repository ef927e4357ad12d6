using UnityEngine;

/// <summary>
/// A character that can be stunned, slowed down and knocked down. Each Begin returns whether the
/// effect took hold; the matching End lifts it.
/// </summary>
public interface IStatusEffectHandler
{
    bool OnStunBegin(Character attacker);
    void OnStunEnd();
    /// <summary>
    /// percentage is how much slower, 0 to 100.
    /// </summary>
    bool OnSlowDownBegin(Character attacker, int percentage);
    void OnSlowDownEnd();
    /// <summary>
    /// awayFrom is the point the character is knocked away from.
    /// </summary>
    bool OnKnockDownBegin(Character attacker, Vector3 awayFrom);
    void OnKnockDownEnd();
}
