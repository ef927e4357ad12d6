/*
 * Records where and how the character started, and each tick turns the animator's movement values
 * into an input magnitude. Each axis is snapped to -1, 0 or 1 before combining, so the magnitude
 * is 0, 1 or about 1.414. SetAnimator lets the animator be replaced after AIInit.
 */
using RAIN.Core;
using RAIN.Serialization;
using UnityEngine;
using RootMotion.FinalIK;

[RAINSerializableClass]
[RAINElement("AISharedMovementModule")]
public class AISharedMovementModule : CustomAIElement, IRequireRuntimeAnimator
{
    private Animator m_animator = null;


    public override void AIInit()
    {
        base.AIInit();
        
        m_animator = AI.Body.GetComponentInChildren<Animator>();

        AI.WorkingMemory.SetItem<Vector3>("startPosition", AI.Body.transform.position);
        AI.WorkingMemory.SetItem<Vector3>("startRotation", AI.Body.transform.eulerAngles);
    }


    public override void Pre()
    {
        base.Pre();

        if (m_animator != null)
        {
            float moveHorizontal = m_animator.GetFloat("MoveHorizontal");
            float moveVertical = m_animator.GetFloat("MoveVertical");

            // Values within 0.1 of zero count as still; e.g. vertical 0.6 and horizontal -0.05
            // become 1 and 0, giving a magnitude of 1.
            moveVertical = Mathf.Abs(moveVertical) > 0.1f ? Mathf.Sign(moveVertical) : 0.0f;
            moveHorizontal = Mathf.Abs(moveHorizontal) > 0.1f ? Mathf.Sign(moveHorizontal) : 0.0f;

            m_animator.SetFloat("InputMagnitude", Mathf.Sqrt(moveHorizontal * moveHorizontal + moveVertical * moveVertical));
        }
    }

    public void SetAnimator(Animator animator) { m_animator = animator; }
}
