/*
 * Common base that lets single unarmed triggers and groups be driven alike.
 */
using UnityEngine;

public abstract class UnarmedAttackStatus : MonoBehaviour, IAttackStatus
{
    public abstract string ID { get; }
    public abstract void SetAttacker(Character attacker);
    public abstract void OnEnableCollision();
    public abstract void OnDisableCollision();
}
