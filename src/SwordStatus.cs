/*
 * Sword hit detection gated by swing calls. OnEnableCollision switches the collider on, starts the
 * trail if ShowTrails is set and raises the swing-start event; OnDisableCollision reverses these.
 * During a swing, the first valid character hit builds a blockable hit record and applies damage.
 * Damage comes from the custom solver when one is subscribed, otherwise from the standard formula.
 * The hit also switches the collider off and raises CollidedWithCharacter. Other colliders only
 * produce a generic effect at the optional impact_offset child.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This is the "attack" script for the sword.
/// </summary>
public class SwordStatus : MonoBehaviour, IAttackStatus
{
	public delegate void CustomDamageSolverDelegate(Character defender, Character attacker, AttackHitInfo hitInfo, out int damageDone, out bool isCritical);
	
	public const int SWORD_RIGHT = 1;
	public const int SWORD_LEFT = 2;
	public const int SWORD_BOTH = 3;
	
	[SerializeField] private GameObject m_characterHitEffectPrefab;
	[SerializeField] private GameObject m_genericHitEffectPrefab;
	/// <summary>
	/// This trail is optional; every use of it is null-checked.
	/// </summary>
	[SerializeField] private PigeonCoopToolkit.Effects.Trails.TrailRenderer_Base m_trailRenderer;

	[Header("Events")]
	[SerializeField] private UnityEvent m_onSwingStart;
	[SerializeField] private UnityEvent m_onSwingEnd;

	private Character m_attacker;
	private Collider m_collider;
	private Transform m_impactOffset;
	private CombatVisualEffect m_characterHitEffect;
	private CombatVisualEffect m_genericHitEffect;

	/// <summary>
	/// Raised with the defender's GameObject after damage and the hitbox notice, but before the hit
	/// effect plays.
	/// </summary>
	public event System.Action<GameObject> CollidedWithCharacter;

	/// <summary>
	/// Associates a custom damage solver to be invoked when this script damages some other character.
	/// </summary>
	public event CustomDamageSolverDelegate CustomDamageSolver;

	/// <summary>
	/// Replaces the hit effect to be used when hitting a character.
	/// </summary>
	public CombatVisualEffect OverrideCharacterHitEffect { get; set; }

	/// <summary>
	/// Replaces the hit effect to be used when hitting a non-ish object or generic object.
	/// </summary>
	public CombatVisualEffect OverrideGenericHitEffect { get; set; }

	/// <summary>
	/// Determines whether trails will be rendered on swing.
	/// </summary>
	public bool ShowTrails { get; set; }

	private void Start()
	{
		m_collider = GetComponent<Collider>();
		// The collider starts off, so no hit is possible before the first OnEnableCollision.
		m_collider.enabled = false;
		m_impactOffset = transform.Find("impact_offset");
		m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
		m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);
		OverrideCharacterHitEffect = null;
		OverrideGenericHitEffect = null;
		ShowTrails = false;

		if (m_trailRenderer != null)
        {
			m_trailRenderer.Emit = false;
		}
	}

	private void OnEnable()
    {
		// Re-enabling resets trails and overrides, so settings from a previous activation do not
		// carry over.
		ShowTrails = false;
		if (m_trailRenderer != null)
		{
			m_trailRenderer.Emit = false;
		}
		OverrideCharacterHitEffect = null;
		OverrideGenericHitEffect = null;
	}

	private void OnDestroy()
	{
		if (m_trailRenderer != null)
		{
			m_trailRenderer.Emit = false;
		}
		OverrideCharacterHitEffect = null;
		OverrideGenericHitEffect = null;
		CombatUtils.DestroyVisualEffect(m_characterHitEffect);
		CombatUtils.DestroyVisualEffect(m_genericHitEffect);
	}

	#region IAttackStatus implementation
	public void SetAttacker(Character attacker)
	{
		m_attacker = attacker;
	}
	#endregion

	public void OnTriggerEnter(Collider other)
	{
		// The collider check also filters overlaps reported after a hit has already switched the
		// collider off in this swing.
		if (m_collider.enabled && m_attacker != null)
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

		// A hit counts only on a living character other than the attacker that RPGUtils allows to
		// be damaged.
		if (defender != null && defender.Health > 0 && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
		{
			AttackHitInfo hitInfo = GetAttackHitInfo(defender);

			ApplyDamage(m_attacker, defender, hitInfo);
			// Disabling the collider limits each swing to one character hit.
			m_collider.enabled = false;
			hitbox.OnHit(hitInfo);
			defender.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

			if (CollidedWithCharacter != null)
            {
				CollidedWithCharacter(defender.gameObject);
            }

			if (OverrideCharacterHitEffect != null)
            {
				OverrideCharacterHitEffect.Play(hitInfo.position, hitInfo.rotation);
			}
			else if (m_characterHitEffect != null)
            {
				m_characterHitEffect.Play(hitInfo.position, hitInfo.rotation);
			}
		}
	}

	private void HandleCollision(Collider collider)
	{
		Vector3 pos = (m_impactOffset != null) ? m_impactOffset.position : transform.position;
		Quaternion rot = (m_impactOffset != null) ? m_impactOffset.rotation : transform.rotation;

		if (OverrideGenericHitEffect != null)
        {
			OverrideGenericHitEffect.Play(pos, rot);
		}
		else if (m_genericHitEffect != null)
        {
			m_genericHitEffect.Play(pos, rot);
		}
	}

	private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
	{
		int damageDone = 0;
		bool isCritical = false;

		// A subscribed solver replaces the standard formula entirely. If several are subscribed,
		// only the last one's outputs are kept.
		if (CustomDamageSolver != null)
		{
			CustomDamageSolver(defender, attacker, hitInfo, out damageDone, out isCritical);
		}
		else
		{
			RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, out damageDone, out isCritical);
		}

		if (attacker.tag == "Player" || defender.tag == "Player")
        {
			DamagePopupManager.ShowStandard(defender.transform, damageDone, isCritical);
		}

		if (attacker.tag == "Player")
		{
			PlayerController playerController = PlayerController.GetInstance();
			CombatController combatController = playerController.GetComponent<CombatController>();

			// The player's target changes only when auto-aim is off and the defender survived.
			if (!playerController.IsAutoAiming && defender.Health > 0)
            {
				combatController.CurrentTarget = defender;
            }

			if (isCritical)
            {
				Camera.main.SendMessage("OnCameraShake", "SwordShake", SendMessageOptions.RequireReceiver);
			}
		}
	}

	private AttackHitInfo GetAttackHitInfo(Character defender)
	{
		AttackHitInfo hitInfo = new AttackHitInfo();
		// Each roll is 0 to 99; see the stagger worked example in ProjectileStatus.
		int staggerRoll = Random.Range(0, 100);
		int staggerResistanceRoll = Random.Range(0, 100);

		//all of these composed here are undecorated by boons and buffs
		hitInfo.attacker = m_attacker;
		hitInfo.position = (m_impactOffset != null) ? m_impactOffset.position : transform.position;
		hitInfo.rotation = (m_impactOffset != null) ? m_impactOffset.rotation : transform.rotation;
		hitInfo.canStagger = staggerRoll < m_attacker.Stats.StaggerChance;
		hitInfo.canStagger = hitInfo.canStagger && staggerResistanceRoll > defender.Stats.StaggerResistance;
		hitInfo.canBeBlocked = true;
		hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

		return hitInfo;
	}

	public void OnEnableCollision()
	{
		if (m_trailRenderer != null)
        {
			// The trail emits only if ShowTrails was set before the swing began.
			m_trailRenderer.Emit = ShowTrails;
		}

		m_collider.enabled = true;
		m_onSwingStart.Invoke();
	}

	public void OnDisableCollision()
	{
		if (m_trailRenderer != null)
        {
			m_trailRenderer.Emit = false;
		}

		m_collider.enabled = false;
		// The swing-end event fires after the collider and trail are already off.
		m_onSwingEnd.Invoke();
	}
}
