/*
 * Handles hits for a fireball projectile once SetAttacker has armed it. A trigger entry on a
 * character hitbox deals damage, plays a character hit effect and raises the collided event; any
 * other collider only plays a generic hit effect at the fireball. OnExpired disarms the fireball
 * again. The two effect instances are created in Awake and released in OnDestroy, so the same
 * instances are reused for every hit.
 */
using UnityEngine;
using UnityEngine.Events;

using PowerTools;

public class DragonFireballStatus : MonoBehaviour, IAttackStatus
{
    [SerializeField]
    private GameObject m_characterHitEffectPrefab;

    [SerializeField]
    private GameObject m_genericHitEffectPrefab;

    /// <summary>
    /// Raised only after a character hit that passed the damage checks, never for generic
    /// collisions.
    /// </summary>
    [SerializeField]
    [Header("Events")]
    private UnityEvent m_onCollided;

    private CombatVisualEffect m_characterHitEffect = null;
    private CombatVisualEffect m_genericHitEffect = null;

    private Character m_attacker = null;

    private int m_damage = 0;

    private void Awake()
    {
        m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
        m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);

        m_damage = 0;
    }

    private void OnDestroy()
    {
        CombatUtils.DestroyVisualEffect(m_characterHitEffect);
        CombatUtils.DestroyVisualEffect(m_genericHitEffect);
    }

    #region FireballInterface

    public void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    public void SetDamage(int damage)
    {
        m_damage = damage;
    }

    public void OnRestored()
    {
    }

    /// <summary>
    /// Clearing the attacker turns later trigger entries into no-ops until SetAttacker runs again;
    /// OnRestored leaves the state unchanged.
    /// </summary>
    public void OnExpired()
    {
        m_attacker = null;
    }

    #endregion

    #region CollisionHandling

    /// <summary>
    /// Nothing is switched off after a hit, so several characters can be hit while the fireball
    /// stays active.
    /// </summary>
    public void OnTriggerEnter(Collider other)
    {
        if (m_attacker != null)
        {
            var hitbox = other.GetComponent<CharacterHitbox>();

            if (hitbox != null)
            {
                HandleCollision(hitbox);
            }
            else // Remove to only handle collisions with character hitboxes.
            {
                HandleCollision(other);
            }
        }
    }

    private void HandleCollision(CharacterHitbox hitbox)
    {
        var defender = hitbox.Root.GetComponent<Character>();

        if (defender != null && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
        {
            var hitInfo = GetAttackHitInfo(defender);

            ApplyDamage(m_attacker, defender, hitInfo);

            hitbox.OnHit(hitInfo);
            // DontRequireReceiver means a defender without an OnHitByAttack method raises no
            // error.
            defender.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

            // Manually play fireball hit effect for better control.
            if (m_characterHitEffect != null)
            {
                var hitPoint = defender.transform.position;
                // Places the effect on the defender, at most 1.75 above its origin and never above
                // the fireball. With the defender at y 0, a fireball at y 3 gives 1.75 and a
                // fireball at y 1.2 gives 1.2.
                hitPoint.y = Mathf.Min(transform.position.y, hitPoint.y + 1.75f);
                m_characterHitEffect.Play(hitPoint, transform.rotation);
            }

            m_onCollided.Invoke();
        }
    }

    private void HandleCollision(Collider collider)
    {
        if (m_genericHitEffect != null)
        {
            m_genericHitEffect.Play(transform.position, transform.rotation);
        }
    }

    #endregion

    #region AttackProcessing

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

    /// <summary>
    /// Uses the same rolls as the breath trigger: a 0–99 roll must fall below the attacker's
    /// stagger chance, and a second 0–99 roll must exceed the defender's stagger resistance.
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

    #endregion
}
