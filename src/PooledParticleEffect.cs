/*
 * A particle effect managed by a Pool. Play starts the particle systems under it and, while
 * auto-expire is on, the clock that stops it after Duration. Stop stops the particles and raises
 * Expired, so the pool takes it back; freeing deactivates the object, restoring activates it.
 */
using UnityEngine;
using UnityEngine.Events;

public class PooledParticleEffect : MonoBehaviour, IPoolable<PooledParticleEffect>
{
	[SerializeField] private bool m_autoExpire = true;
	[SerializeField] private float m_duration = 1f;

	private ParticleSystem[] m_particleSystems;
	private float m_elapsedTime;
	private bool m_isPlaying;

	public event UnityAction<PooledParticleEffect> Expired;

	/// <summary>
	/// Seconds the effect plays before it stops by itself, while AutoExpire is on.
	/// </summary>
	public float Duration
	{
		get { return m_duration; }
		set { m_duration = value; }
	}

	/// <summary>
	/// When false, the effect plays until Stop is called.
	/// </summary>
	public bool AutoExpire
	{
		get { return m_autoExpire; }
		set { m_autoExpire = value; }
	}

	private void Awake()
	{
		m_particleSystems = GetComponentsInChildren<ParticleSystem>(true);
	}

	private void Update()
	{
		if (m_autoExpire && m_isPlaying)
		{
			m_elapsedTime += TimeManager.deltaTime;
			if (m_elapsedTime >= m_duration)
			{
				Stop();
			}
		}
	}

	public void Play()
	{
		m_elapsedTime = 0f;
		m_isPlaying = true;
		foreach (ParticleSystem particles in m_particleSystems)
		{
			particles.Play();
		}
	}

	public void Stop()
	{
		m_isPlaying = false;
		foreach (ParticleSystem particles in m_particleSystems)
		{
			particles.Stop();
		}

		if (Expired != null)
		{
			Expired(this);
		}
	}

	#region IPoolable implementation
	public void OnPooledInstanceCreated()
	{ }

	public void OnPooledInstanceRestored()
	{
		m_isPlaying = false;
		gameObject.SetActive(true);
	}

	public void OnPooledInstanceFreed()
	{
		m_isPlaying = false;
		gameObject.SetActive(false);
	}
	#endregion
}
