/*
 * Gives an unarmed attack group a damage value and a fire particle effect: the damage goes to each
 * fire-breath trigger in the group, and the effect plays or stops together with collision.
 */
using UnityEngine;

using PowerTools;

public class DragonFireBreath : UnarmedAttackGroup
{
    [SerializeField]
    private ParticleSystem m_fireEffect;

    public void SetDamage(int damage)
    {
        foreach (var trigger in UnarmedAttackTriggers)
        {
            var fireBreathTrigger = trigger as DragonFireBreathAttackTrigger;

            if (fireBreathTrigger != null)
            {
                fireBreathTrigger.Damage = damage;
            }
        }
    }

    public override void OnEnableCollision()
    {
        base.OnEnableCollision();

        m_fireEffect.Play();
    }

    public override void OnDisableCollision()
    {
        base.OnDisableCollision();

        m_fireEffect.Stop();
    }
}
