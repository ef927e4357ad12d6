/*
 * Shield-bash hit detection driven by OnEnableCollision and OnDisableCollision. A trigger is
 * handled only while the collider is on and an attacker is set. A character hit builds an
 * unblockable hit record, applies damage through a subscribed custom solver only, switches the
 * collider off, notifies the defender and plays an effect. Other colliders get a generic effect at
 * the optional impact_offset child.
 */
using UnityEngine;

public class ShieldStatus : MonoBehaviour, IAttackStatus
{
	/// <summary>
	/// Unlike the sword's solver, this one does not receive the hit record.
	/// </summary>
	public delegate void CustomDamageSolverDelegate(Character defender, Character attacker, out int damageDone, out bool isCritical);

	[SerializeField] private GameObject m_characterHitEffectPrefab;
	[SerializeField] private GameObject m_genericHitEffectPrefab;

	private Character m_attacker;
	private Collider m_collider;
	/// <summary>
	/// This child is optional; without it, effects and hit positions use the shield's own
	/// transform.
	/// </summary>
	private Transform m_impactOffset;
	private CombatVisualEffect m_characterHitEffect;
	private CombatVisualEffect m_genericHitEffect;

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

	private void Start()
	{
		m_collider = GetComponent<Collider>();
		// The collider starts off, so the shield hits nothing until OnEnableCollision is called.
		m_collider.enabled = false;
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

	#region IAttackStatus implementation
	public void SetAttacker(Character attacker)
	{
		m_attacker = attacker;
	}
	#endregion

	public void OnTriggerEnter(Collider other)
	{
		// The collider check also filters overlaps reported in the same physics step after a hit
		// has switched the collider off.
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

		if (defender != null && defender.Health > 0 && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
		{
			AttackHitInfo hitInfo = GetAttackHitInfo(defender);

			ApplyDamage(m_attacker, defender);
			// Disabling the collider after the first valid hit limits each activation to one
			// character.
			m_collider.enabled = false;
			hitbox.OnHit(hitInfo);
			defender.SendMessage("OnHitByAttack", hitInfo, SendMessageOptions.DontRequireReceiver);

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

	private void ApplyDamage(Character attacker, Character defender)
	{
		// With no solver subscribed, the hit is still reported and its effect plays, but no
		// damage, popup, targeting or shake happens. If several solvers are subscribed, only the
		// last one's outputs are kept, as with any multicast delegate.
		if (defender.Health <= 0 || CustomDamageSolver == null)
        {
			return;
        }

		int damageDone = 0;
		bool isCritical = false;

		CustomDamageSolver(defender, attacker, out damageDone, out isCritical);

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
		// Shield hits cannot be blocked, unlike sword and projectile hits.
		hitInfo.canBeBlocked = false;
		hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

		return hitInfo;
	}

	public void OnEnableCollision()
	{
		// Hits register only between this call and OnDisableCollision.
		m_collider.enabled = true;
	}

	public void OnDisableCollision()
	{
		m_collider.enabled = false;
	}
}
