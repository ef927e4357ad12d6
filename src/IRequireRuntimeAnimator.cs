using UnityEngine;

/// <summary>
/// A part that keeps the character's Animator and must be given the new one when the avatar is
/// rebuilt at runtime.
/// </summary>
public interface IRequireRuntimeAnimator
{
    void SetAnimator(Animator animator);
}
