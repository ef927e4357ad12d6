using UnityEngine;

/// <summary>
/// Moves a player class's model; it sits on the model.
/// </summary>
public class PlayerMotionController : MonoBehaviour
{
    /// <summary>
    /// Puts the model's animator straight into the combat state (a game loaded in combat stance).
    /// </summary>
    public void OnResetCombatState()
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("EnterCombat");
        }
    }
}
