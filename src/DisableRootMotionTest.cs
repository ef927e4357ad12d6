/*
 * Each frame, forces root motion off on the first Animator in the children, fetching it again if
 * the reference is null or destroyed.
 */
using UnityEngine;

public class DisableRootMotionTest : MonoBehaviour
{
    private Animator m_animator;

    private void Update()
    {
        if (m_animator == null)
        {
            m_animator = GetComponentInChildren<Animator>();
        }
        if (m_animator != null)
        {
            m_animator.applyRootMotion = false;
        }
    }
}
