/*
 * Resolves what happens when a projectile's trigger touches something. A character hitbox, when
 * damage is allowed, gets a hit record, standard damage, a hit notice, a hit effect and the
 * Collided event. Any other collider gets only a generic effect at the projectile. The attacker is
 * set by the launcher and cleared on expiry, and triggers are ignored while it is null. Hit-effect
 * instances are created in Awake and destroyed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// This is the "attack" script for projectiles.
/// </summary>
public class ProjectileStatus : MonoBehaviour, IAttackStatus
{
	public delegate void CollisionDelegate(ProjectileStatus projectileStatus, Character character);

	[FormerlySerializedAs("characterHitEffectPrefab")][SerializeField] private GameObject m_characterHitEffectPrefab;
	[SerializeField][FormerlySerializedAs("genericHitEffectPrefab")] private GameObject m_genericHitEffectPrefab;

	[Header("Events")]
	[SerializeField] private UnityEvent m_onCollided;

	private Character m_attacker;
	/// <summary>
	/// These are this projectile's own effect instances, built from the prefabs. The override
	/// properties take precedence when set.
	/// </summary>
	private CombatVisualEffect m_characterHitEffect;
	private CombatVisualEffect m_genericHitEffect;

	/// <summary>
	/// Replaces the hit effect to be used when hitting a character.
	/// </summary>
	public CombatVisualEffect OverrideCharacterHitEffect { get; set; }

	/// <summary>
	/// Replaces the hit effect to be used when hitting a non-ish object or generic object.
	/// </summary>
	public CombatVisualEffect OverrideGenericHitEffect { get; set; }

	public event CollisionDelegate Collided;
	public event System.Action<ProjectileStatus> Destroyed;

	private void Awake()
	{
		m_characterHitEffect = CombatUtils.InstantiateVisualEffect(m_characterHitEffectPrefab);
		m_genericHitEffect = CombatUtils.InstantiateVisualEffect(m_genericHitEffectPrefab);
		m_attacker = null;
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

	public void OnRestored()
	{ }

	public void OnExpired()
	{
		// Clearing the attacker makes later triggers do nothing until SetAttacker is called again.
		m_attacker = null;

		if (Destroyed != null)
        {
			Destroyed(this);
		}
	}
	#endregion

	/// <summary>
	/// Unlike the sword and shield, this does not check the collider's enabled flag. It relies on
	/// the controller switching the collider off when the projectile is not in flight.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (m_attacker != null)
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
		// The Character is looked up on the hitbox's Root, so hitboxes on child objects resolve to
		// their owner.
		Character defender = hitbox.Root.GetComponent<Character>();

		// A hit counts only on a living character other than the attacker that RPGUtils permits as
		// a target. Otherwise nothing happens, not even a generic effect.
		if (defender != null && defender.Health > 0 && defender != m_attacker && RPGUtils.IsAllowedToDoDamage(m_attacker, defender))
		{
			// The hit record is built before damage, so stagger is rolled against the defender's
			// stats as they stood before the hit. The collider stays on, so one projectile can hit
			// several characters.
			AttackHitInfo hitInfo = GetAttackHitInfo(defender);

			ApplyDamage(m_attacker, defender, hitInfo);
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

			RaiseCollidedEvent(defender);
		}
	}

	/// <summary>
	/// This is a non-character contact: the effect plays at the projectile's own transform, and
	/// Collided is not raised.
	/// </summary>
	private void HandleCollision(Collider collider)
	{
		if (OverrideGenericHitEffect != null)
        {
			OverrideGenericHitEffect.Play(transform.position, transform.rotation);
		}
		else if (m_genericHitEffect != null)
        {
			m_genericHitEffect.Play(transform.position, transform.rotation);
		}

		m_onCollided.Invoke();
	}

	private void ApplyDamage(Character attacker, Character defender, AttackHitInfo hitInfo)
	{
		if (defender.Health <= 0)
			return;

		int damageDone = 0;
		bool isCritical = false;

		RPGUtils.CalculateStandardDamage(defender, attacker, hitInfo, out damageDone, out isCritical);

		// Damage popups appear only when the player is the attacker or the defender.
		if (attacker.tag == "Player" || defender.tag == "Player")
        {
			DamagePopupManager.ShowStandard(defender.transform, damageDone, isCritical);
		}

		if (attacker.tag == "Player")
		{
			PlayerController playerController = PlayerController.GetInstance();
			CombatController combatController = playerController.GetComponent<CombatController>();

			// The player's target changes only when auto-aim is off and the defender survived the
			// hit.
			if (!playerController.IsAutoAiming && defender.Health > 0)
            {
				combatController.CurrentTarget = defender;
            }

			if (isCritical)
            {
				// RequireReceiver makes Unity log an error if nothing on the main camera handles
				// OnCameraShake.
				Camera.main.SendMessage("OnCameraShake", "SwordShake", SendMessageOptions.RequireReceiver);
            }
		}
	}

	private AttackHitInfo GetAttackHitInfo(Character defender)
	{
		AttackHitInfo hitInfo = new AttackHitInfo();
		// Random.Range with ints excludes the maximum, so each roll is 0 to 99. With StaggerChance
		// 30 and StaggerResistance 20, the first check passes on 0 to 29 (30%), the second on 21
		// to 99 (79%), and both together pass about 24% of the time.
		int staggerRoll = Random.Range(0, 100);
		int staggerResistanceRoll = Random.Range(0, 100);

		//all of these composed here are undecorated by boons and buffs
		hitInfo.attacker = m_attacker;
		hitInfo.position = transform.position;
		// Projectile hits use identity rotation and the projectile's position, not an impact
		// offset.
		hitInfo.rotation = Quaternion.identity;
		hitInfo.canStagger = staggerRoll < m_attacker.Stats.StaggerChance;
		hitInfo.canStagger = hitInfo.canStagger && staggerResistanceRoll > defender.Stats.StaggerResistance;
		hitInfo.canBeBlocked = true;
		hitInfo.direction = Utility.FindAttackDirection(m_attacker.transform, defender.transform);

		return hitInfo;
	}

	private void RaiseCollidedEvent(Character character)
    {
		if (Collided != null)
        {
			Collided(this, character);
        }

		// The inspector event fires after the code event, and is also fired for generic contacts.
		m_onCollided.Invoke();
    }
}
