using UnityEngine;

/// <summary>
/// The dragon's fire: its breath and its fireballs deal the dragon's fire damage, and the fireball
/// clip's OnFireProjectile event launches a fireball from the launcher at the current target.
/// </summary>
public class DragonAttackController : MonoBehaviour
{
    [SerializeField] private DragonFireBreath m_fireBreath;
    /// <summary>
    /// Sits at the dragon's mouth; its template carries a DragonFireballStatus.
    /// </summary>
    [SerializeField] private CombatProjectile m_fireballProjectile;

    private Character m_character;
    private CombatController m_combatController;

    /// <summary>
    /// The character has worked out its stats in Awake.
    /// </summary>
    private void Start()
    {
        m_character = GetComponent<Character>();
        m_combatController = GetComponent<CombatController>();
        m_fireBreath.SetDamage(m_character.Stats.FireDamage);
    }

    /// <summary>
    /// Should be called by the fireball clip. The fireball flies at the target's body, 1 unit above
    /// its feet; without a target it flies the launcher's way.
    /// </summary>
    public void OnFireProjectile()
    {
        Character target = m_combatController.CurrentTarget;
        PooledProjectile fireball = m_fireballProjectile.Spawn();
        fireball.GetComponent<DragonFireballStatus>().SetDamage(m_character.Stats.FireDamage);
        m_fireballProjectile.Fire(fireball, m_character, m_fireballProjectile.transform.position, m_fireballProjectile.transform.rotation,
            target != null ? target.transform.position + Vector3.up : (Vector3?)null);
    }
}
