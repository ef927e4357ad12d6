/*
 * Launches pooled projectiles on behalf of a character. Spawn takes an instance from the pool and
 * detaches it from any parent. Fire then places it, hands the attacker to whichever attack-status
 * and controller components the instance carries, and calls the instance's OnFired. The pool is
 * built in Awake and disposed in OnDestroy, so Spawn and Fire only work between those two calls.
 */
using UnityEngine;

/// <summary>
/// Pool controller for launching in game projectiles.
/// </summary>
public class CombatProjectile : MonoBehaviour
{
	[SerializeField] private GameObject m_projectileTemplate;

	private Pool<PooledProjectile> m_pool;

	/// <summary>
	/// Refers whether this player's projectile is still flying around.
	/// </summary>
	public bool AnyActiveInstances { get { return m_pool.AnyActiveObjects; } }

	private void Awake()
	{
		// The template is expected to carry a PooledProjectile, since every pooled object is
		// handed out as that type.
		m_pool = new Pool<PooledProjectile>(m_projectileTemplate);
	}

	private void OnDestroy()
	{
		m_pool.Dispose();
	}

	/// <summary>
	/// Retrieves instances of a projectile ready for immediate launch.
	/// </summary>
	public PooledProjectile Spawn()
	{
		PooledProjectile projectile = m_pool.GetObject();
		// The owner's name and instance ID go into the name so pooled instances can be traced back
		// to the launcher that spawned them.
		projectile.name = string.Format("[POOLED_PROJECTILE]_{0}_{1}", gameObject.name, gameObject.GetInstanceID());
		// Detaching keeps the projectile from moving with the launcher once fired.
		projectile.transform.parent = null;
		return projectile;
	}

	/// <summary>
	/// Fires a a projectile with the given character as its attacker.
	/// </summary>
	public void Fire(PooledProjectile projectile, Character attacker, Vector3? position = null, Quaternion? rotation = null, Vector3? destination = null)
	{
		// Each of these components is optional, and each step below runs only for the parts the
		// instance actually has.
		IAttackStatus projectileStatus = projectile.GetComponent<IAttackStatus>();
		IBulletProjectile bulletProjectile = projectile.GetComponent<IBulletProjectile>();
		IProjectileController projectileController = projectile.GetComponent<IProjectileController>();

		projectile.transform.parent = null;
		projectile.transform.localScale = Vector3.one;

		// When position or rotation is null, the transform keeps whatever it already had.
		if (position.HasValue)
        {
			projectile.transform.position = position.Value;
		}

		if (rotation.HasValue)
        {
			projectile.transform.rotation = rotation.Value;
		}

		if (projectileStatus != null)
        {
			projectileStatus.SetAttacker(attacker);
		}
		if (bulletProjectile != null && destination.HasValue)
        {
			bulletProjectile.SetDestination(destination.Value);
		}
		if (projectileController != null)
        {
			projectileController.SetAttacker(attacker);

			// LookAt runs after the rotation step, so a destination overrides any given rotation
			// for controller-driven projectiles. Those projectiles move along their own rotated
			// direction, so this aims them at the destination.
			if (destination.HasValue)
            {
				projectile.transform.LookAt(destination.Value);
			}
		}

		// Called last so the lifespan clock and the onFired event start only after the projectile
		// is placed and armed.
		projectile.OnFired();
	}

	public PooledProjectile SpawnAndFire(Character attacker, Vector3? position = null, Quaternion? rotation = null, Vector3? destination = null)
	{
		PooledProjectile projectile = Spawn();
		Fire(projectile, attacker, position, rotation, destination);

		return projectile;
	}
}
