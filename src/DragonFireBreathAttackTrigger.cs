/*
 * Trigger collider for a fire-breath attack that damages at most one valid character each time
 * collision is switched on. The first qualifying hitbox it enters gets damage, a popup if it
 * belongs to the player, and a stagger roll, and then the collider switches itself off until
 * OnEnableCollision runs again.
 */
using UnityEngine;

using PowerTools;

public class DragonFireBreathAttackTrigger : UnarmedAttackStatus
{
    [SerializeField]
    private string m_id;

    private Collider m_collider = null;

    private Character m_attacker = null;

    private int m_damage = 0;

    public override string ID
    {
        get
        {
            return m_id;
        }
    }

    public int Damage
    {
        get
        {
            return m_damage;
        }
        set
        {
            m_damage = value;
        }
    }

    /// <summary>
    /// Starts with the collider off, so nothing is hit before OnEnableCollision, and with damage at
    /// zero until the Damage setter is used.
    /// </summary>
    private void Awake()
    {
        m_collider = GetComponent<Collider>();
        m_collider.enabled = false;

        m_damage = 0;
    }

    public override void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    /// <summary>
    /// Ignored before SetAttacker has run and while the collider is off; colliders without a
    /// CharacterHitbox are skipped.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if (m_collider.enabled && m_attacker != null)
        {
            var hitbox = other.GetComponent<CharacterHitbox>();

            if (hitbox != null)
            {
                HandleCollision(hitbox);
            }
        }
    }

    /// <summary>
    /// Self-hits and pairs that RPGUtils rejects are ignored; the hit info is built once and shared
    /// by the damage step and the stagger step.
    /// </summary>
    private void HandleCollision(CharacterHitbox hitbox)
    {
        var defender = hitbox.Root.GetComponent<Character>();

        if (defender != null && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
        {
            var hitInfo = GetAttackHitInfo(defender);

            // Apply damage to defender.
            ApplyDamage(m_attacker, defender, hitInfo);

            // Make us immune from hitting player twice with the same fire breath.
            m_collider.enabled = false;

            // Cause stagger, if necessary.
            hitbox.OnHit(hitInfo);
        }
    }

    /// <summary>
    /// Defenders with Health 0 or below are skipped; the damage computed as magical fire is shown
    /// as a popup only for objects tagged Player.
    /// </summary>
    private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
    {
        if (defender.Health <= 0)
        {
            return;
        }

        int damage = 0;
        bool isCritical;

        RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, AttackType.Magical, 0, ElementalDamage.Fire, m_damage, out damage, out isCritical);

        if (defender.tag == "Player")
        {
            DamagePopupManager.ShowStandard(defender.transform, damage, isCritical);
        }
    }

    public override void OnEnableCollision()
    {
        m_collider.enabled = true;
    }

    public override void OnDisableCollision()
    {
        m_collider.enabled = false;
    }

    /// <summary>
    /// Range(0, 100) yields 0 to 99. With StaggerChance 30 and StaggerResistance 20, a stagger
    /// needs a first roll of 0–29 and a second roll of 21–99, about 0.30 × 0.79 ≈ 24%.
    /// </summary>
    private AttackHitInfo GetAttackHitInfo(Character defender)
    {
        AttackHitInfo hitInfo = new AttackHitInfo();

        int staggerRand = Random.Range(0, 100);
        int resistanceRand = Random.Range(0, 100);

        hitInfo.attacker = m_attacker;
        hitInfo.position = transform.position;
        hitInfo.rotation =  Quaternion.identity;

        hitInfo.canStagger  = (staggerRand < m_attacker.Stats.StaggerChance);                    // Stagger chance of the attacker.
        hitInfo.canStagger  = hitInfo.canStagger && (resistanceRand > defender.Stats.StaggerResistance);   // Stagger resistance of the defender.
        hitInfo.canBeBlocked = false;
        hitInfo.direction   = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

        return hitInfo;
    }
}
