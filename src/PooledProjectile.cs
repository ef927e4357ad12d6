/*
 * Tracks one pooled projectile's lifetime and relays pool lifecycle calls to inspector events.
 * Restoring resets the clock and activates the object, and OnFired starts the clock. Update raises
 * Expired once the elapsed time reaches a lifespan above 0, unless auto-expire is off. Freeing
 * deactivates the object, which also stops Update.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Any object flying around with the intents to cause damage.
/// The intention behind this object is for it to be managed by a Pool.
/// </summary>
public class PooledProjectile : MonoBehaviour, IPoolable<PooledProjectile>
{
	/// <summary>
	/// When set, and auto-expire is on, OnFired expires the projectile straight away instead of
	/// letting it fly.
	/// </summary>
	[SerializeField] private bool m_instantFire;
	[SerializeField] private bool m_autoExpire = true;
	[SerializeField] private float m_lifespan;

	[Header("Events")]
	[SerializeField] private UnityEvent m_onFired;
	[SerializeField] private UnityEvent m_onPooledInstanceRestored;
	[SerializeField] private UnityEvent m_onPooledInstanceFreed;

	/// <summary>
	/// Time counted since firing, advanced by TimeManager.deltaTime.
	/// </summary>
	private float m_elapsedLifespan;
	private bool m_hasBeenFired;

	//Pool will listen to this event.									
	public event UnityAction<PooledProjectile> Expired;

	/// <summary>
	/// Defines the time in seconds this projectile can exist after being fired. 
	/// Setting to 0 or lower values indicates that this projectile will exist forever.
	/// </summary>
	public float Lifespan
	{
		get { return m_lifespan; }
		set { m_lifespan = value; }
	}

	/// <summary>
	/// Defines whether this projectile gets auto-expired in X seconds. 
	/// If auto-expire is false, it must be expired manually.
	/// 
	/// This is set to true by default so that a projectile that becomes
	/// "orphaned", like when the attacker is already dead and only the projectile is left alone, still expires.
	/// </summary>
	public bool AutoExpire
	{
		get { return m_autoExpire;  }
		set { m_autoExpire = value; }
	}

	private void Awake()
	{
		m_elapsedLifespan = 0f;
		m_hasBeenFired = false;
	}

	private void OnDestroy()
	{
		// Raising Expired on destroy tells listeners that the instance is gone, even when it was
		// never expired normally.
		Expire();
	}

	private void Update()
	{
		if (m_autoExpire && m_hasBeenFired)
        {
			m_elapsedLifespan += TimeManager.deltaTime;

			// For example, a lifespan of 2 with 0.5 seconds per frame expires on the fourth
			// update. m_hasBeenFired is not cleared here, so Expired is raised again every frame
			// while the object stays active.
			if (m_lifespan > 0f && m_elapsedLifespan >= m_lifespan)
            {
				Expire();
			}
		}
	}

	#region IPoolable implementation
	public void OnPooledInstanceCreated()
	{ }

	public void OnPooledInstanceRestored()
	{
		// The restored event fires before the clock is reset and the object is activated.
		m_onPooledInstanceRestored.Invoke();
		m_elapsedLifespan = 0f;
		m_hasBeenFired = false;
		gameObject.SetActive(true);
	}

	public void OnPooledInstanceFreed()
	{
		m_onPooledInstanceFreed.Invoke();
		// Deactivating the object stops Update, so the lifespan clock freezes until the next
		// restore.
		gameObject.SetActive(false);
	}
	#endregion

	/// <summary>
	/// Launches this projectile.
	/// </summary>
	public void OnFired()
	{
		m_onFired.Invoke();
		m_hasBeenFired = true;

		// Instant-fire projectiles still raise onFired before expiring.
		if (m_autoExpire && m_instantFire)
        {
			Expire();
		}
	}

	/// <summary>
	/// Prepares this object to get returned to the pool.
	/// </summary>
	public void Expire()
	{
		// Expiring with no subscribers does nothing.
		if (Expired != null)
        {
			Expired(this);
		}
	}
}
