using UnityEngine;

/// <summary>
/// Moves a player class's model; it sits on the model and hears its animation events: an attack
/// clip opens and closes the hit window of the weapon in a hand, and a bow's release fires the
/// class's weapon projectile at the player's target.
/// </summary>
public class PlayerMotionController : MonoBehaviour
{
    [Tooltip("Where a projectile leaves from in the model's space: in front of the body, not inside it; it aims at the target at the same height.")]
    [SerializeField] private Vector3 m_projectileOrigin = new Vector3(0f, 1.2f, 1f);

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

    /// <summary>
    /// Opens the hit window of the weapon in the hand (SwordStatus.SWORD_RIGHT, SWORD_LEFT or
    /// SWORD_BOTH); without a weapon the fists hit through the model's UnarmedAttackController.
    /// </summary>
    public void OnWeaponAttackBegin(int hand)
    {
        SetHitWindow(hand, true);
    }

    public void OnWeaponAttackEnd(int hand)
    {
        SetHitWindow(hand, false);
    }

    /// <summary>
    /// The bow's release: the weapon projectile (the quiver's arrows) flies from the model toward
    /// the current target, or straight ahead without one.
    /// </summary>
    public void OnFireProjectile()
    {
        PlayerController player = PlayerController.GetInstance();
        CombatProjectile projectile = player.CurrentClass.weaponProjectile;
        if (projectile == null)
        {
            return;
        }

        Vector3 position = transform.TransformPoint(m_projectileOrigin);
        Character target = player.CombatController.CurrentTarget;
        Vector3 destination = target != null ? target.transform.position + Vector3.up * m_projectileOrigin.y : position + transform.forward * 100f;
        projectile.SpawnAndFire(player.Character, position, transform.rotation, destination);
    }

    private void SetHitWindow(int hand, bool open)
    {
        PlayerController player = PlayerController.GetInstance();
        PlayerClass playerClass = player.CurrentClass;
        if (playerClass.weapon == null || playerClass.weapon.IsFists)
        {
            UnarmedAttackController unarmedAttackController = GetComponent<UnarmedAttackController>();
            if (unarmedAttackController == null)
            {
                return;
            }
            // The fists' triggers sit on the model, which has no Character of its own; the one
            // named "fists" hits.
            foreach (UnarmedAttackStatus trigger in unarmedAttackController.UnarmedAttackTriggers)
            {
                trigger.SetAttacker(player.Character);
            }
            if (open)
            {
                unarmedAttackController.OnMeleeAttackBegin("fists");
            }
            else
            {
                unarmedAttackController.OnMeleeAttackEnd();
            }
            return;
        }

        // The first model is in the right hand, a dual-wield weapon's second in the left.
        for (int i = 0; i < playerClass.weaponModels.Count; i++)
        {
            SwordStatus sword = playerClass.weaponModels[i].GetComponent<SwordStatus>();
            int modelHand = i == 0 ? SwordStatus.SWORD_RIGHT : SwordStatus.SWORD_LEFT;
            if (sword != null && (hand & modelHand) != 0)
            {
                if (open)
                {
                    sword.OnEnableCollision();
                }
                else
                {
                    sword.OnDisableCollision();
                }
            }
        }
    }
}
