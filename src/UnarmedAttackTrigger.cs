/*
 * Turns a collider on the attacker's body into a hit window. Other code switches collision on and
 * off. While it is on and an attacker is set, the first valid character hitbox entered takes
 * damage, and the collider then switches itself off, which ends the window. Colliders that are not
 * characters only play a generic impact effect and leave the window open. Hit effects are built
 * once at start from the prefabs and destroyed on destroy, and the override properties can swap in
 * other effects. The start and end events fire with every enable and disable call.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnarmedAttackTrigger : UnarmedAttackStatus
{
    [SerializeField]
    private string m_id;

    [SerializeField]
    private GameObject m_characterHitEffectPrefab = null;

    [SerializeField]
    private GameObject m_genericHitEffectPrefab = null;

    [Header("Events")]
    [SerializeField]
    private UnityEvent m_onAttackStart;

    [SerializeField]
    private UnityEvent m_onAttackEnd;

    /// <summary>
    /// When set, these replace the prefab-built effects on each hit; both are cleared at start and
    /// on destroy.
    /// </summary>
    public CombatVisualEffect OverrideCharacterHitEffect { get; set; }
    public CombatVisualEffect OverrideGenericHitEffect { get; set; }

    public override string ID
    {
        get
        {
            return m_id;
        }
    }

    private Collider m_collider;
    private Transform m_impactOffset;
    private Character m_attacker;
    private CombatVisualEffect m_characterHitEffect;
    private CombatVisualEffect m_genericHitEffect;

    private void Start()
    {
        m_collider = GetComponent<Collider>();
        // Collision stays off until OnEnableCollision, so the hitbox cannot land hits outside an
        // attack.
        m_collider.enabled = false;
        // Optional child used as the impact point; when it is absent, the trigger's own transform
        // places effects and hit info.
        m_impactOffset = transform.Find("impact_offset");
        m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
        m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);
        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;
    }

    private void OnDestroy()
    {
        OverrideCharacterHitEffect = null;
        OverrideGenericHitEffect = null;
        CombatUtils.DestroyVisualEffect(m_characterHitEffect);
        CombatUtils.DestroyVisualEffect(m_genericHitEffect);
    }

    public override void SetAttacker(Character attacker)
    {
        m_attacker = attacker;
    }

    public void OnTriggerEnter(Collider other)
    {
        // All three conditions are needed: Start must have run, an attack window must be open, and
        // SetAttacker must have been called.
        if (m_collider != null && m_collider.enabled && m_attacker != null)
        {
            CharacterHitbox hitbox = other.GetComponent<CharacterHitbox>();
            if (hitbox != null)
            {
                HandleCollision(hitbox);
            }
            else
            {
                HandleCollision(other);
            }
        }
    }

    private void HandleCollision(CharacterHitbox hitbox)
    {
        Character defender = hitbox.Root.GetComponent<Character>();
        // Dead defenders, the attacker's own hitboxes and pairs the damage rules forbid are all
        // ignored, and the window stays open.
        if (defender != null && defender.Health > 0 && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
        {
            AttackHitInfo attackHitInfo = GetAttackHitInfo(defender);

            ApplyDamage(m_attacker, defender, attackHitInfo);
            // Closing the collider right after damage limits each attack window to one character
            // hit, even if the trigger overlaps several hitboxes.
            m_collider.enabled = false;

            hitbox.OnHit(attackHitInfo);
            defender.SendMessage("OnHitByAttack", attackHitInfo, SendMessageOptions.DontRequireReceiver);
        
            if (OverrideCharacterHitEffect != null)
            {
                OverrideCharacterHitEffect.Play(attackHitInfo.position, attackHitInfo.rotation);
            }
            else if (m_characterHitEffect != null)
            {
                m_characterHitEffect.Play(attackHitInfo.position, attackHitInfo.rotation);
            }
        }
    }

    /// <summary>
    /// Handles any collider without a CharacterHitbox. It never deals damage and never closes the
    /// window, so a swing through scenery can still hit a character afterwards.
    /// </summary>
    private void HandleCollision(Collider collider)
    {
        Vector3 position = m_impactOffset != null ? m_impactOffset.position : transform.position;
        Quaternion rotation = m_impactOffset != null ? m_impactOffset.rotation : transform.rotation;
        if (OverrideGenericHitEffect != null)
        {
            OverrideGenericHitEffect.Play(position, rotation);
        }
        else if (m_genericHitEffect != null)
        {
            m_genericHitEffect.Play(position, rotation);
        }
    }

    private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
    {
        // Don't allow negative healths for convenience
        if (defender.Health <= 0)
        {
            return;
        }

        // Calculate raw damage output
        int damage = 0;
        bool critical = false;

        RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, out damage, out critical);

        // Only show popups if the player is involved in the attack
        if (attacker.tag == "Player" || defender.tag == "Player")
        {
            DamagePopupManager.ShowStandard(defender.transform, damage, critical);
        }

        // Modifier for player specific behaviour
        if (attacker.tag == "Player")
        {
            PlayerController player = PlayerController.GetInstance();
            CombatController combatController = player.GetComponent<CombatController>();

            // If the player is manually aiming, set the hit target to the current target
            if (!player.IsAutoAiming && defender.Health > 0)
            {
                combatController.CurrentTarget = defender;
            }

            // Shake the camera on critical hits
            if (critical)
            {
                // RequireReceiver makes Unity log an error if no component on the main camera
                // handles OnCameraShake.
                Camera.main.SendMessage("OnCameraShake", "SwordShake", SendMessageOptions.RequireReceiver);
            }
        }
    }

    private AttackHitInfo GetAttackHitInfo(Character defender)
    {
        AttackHitInfo hitInfo = default(AttackHitInfo);
        // Both rolls are integers from 0 to 99. Example: with StaggerChance 30 and
        // StaggerResistance 20, a stagger needs the first roll below 30 and the second above 20, a
        // chance of about 30% times 79%.
        int staggerRandom = Random.Range(0, 100);
        int resistanceRandom = Random.Range(0, 100);
        hitInfo.attacker = m_attacker;
        hitInfo.position = m_impactOffset != null ? m_impactOffset.position : transform.position;
        hitInfo.rotation = m_impactOffset != null ? m_impactOffset.rotation : transform.rotation;
        hitInfo.canStagger = staggerRandom < m_attacker.Stats.StaggerChance;
        hitInfo.canStagger = hitInfo.canStagger && resistanceRandom > defender.Stats.StaggerResistance;
        hitInfo.canBeBlocked = true;
        hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);
        return hitInfo;
    }

    public override void OnEnableCollision()
    {
        // These call m_collider directly, so they must not run before Start has fetched it.
        m_collider.enabled = true;
        m_onAttackStart.Invoke();
    }

    public override void OnDisableCollision()
    {
        m_collider.enabled = false;
        m_onAttackEnd.Invoke();
    }
}
