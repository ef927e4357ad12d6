/*
 * Links a passive creature's Animator to RAIN memory. Pre copies the IsHit parameter into "isHit",
 * Post derives ShouldMove from MoveInput, and the Character callbacks fire the Hit trigger and
 * toggle IsStunned.
 */
using UnityEngine;
using RAIN.Core;
using RAIN.Serialization;

[RAINSerializableClass, RAINElement("CreaturePassiveAnimationModule")]
public class CreaturePassiveAnimationModule : CustomAIElement
{

    private Animator m_animator;

    public override void AIInit()
    {
        base.AIInit();

        // An Animator must exist in the children, because Pre and Post use it without a null
        // check.
        m_animator = AI.Body.GetComponentInChildren<Animator>();
    }

    public override void Pre()
    {
        base.Pre();
        AI.WorkingMemory.SetItem<bool>("isHit", m_animator.GetBool("IsHit"));
    }

    public override void Post()
    {
        base.Post();
        float moveInput = m_animator.GetFloat("MoveInput");
        // Example: MoveInput -0.3 gives ShouldMove true, and 0.15 gives false.
        m_animator.SetBool("ShouldMove", Mathf.Abs(moveInput) > 0.2f );
    }

    // Triggered by Character component
    public void OnHit(AttackHitInfo hitInfo)
    {
        if (hitInfo.canStagger)
        {
            m_animator.SetTrigger("Hit");
        }
    }

    public void OnStunBegin()
    {
        m_animator.SetBool("IsStunned", true);
    }

    public void OnStunEnd()
    {
        m_animator.SetBool("IsStunned", false);
    }

    public void OnKnockDownBegin()
    {

    }

    public void OnKnockDownEnd()
    {

    }
}
