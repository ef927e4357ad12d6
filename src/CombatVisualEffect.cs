/*
 * Plays pooled particle effects at a point or at a transform. Each Play call takes an instance
 * from the pool, detaches it, names it after this owner, and places it. It then configures the
 * instance's CopyTransformPosition follower, optionally sets its duration, and starts it. The pool
 * lives from Awake to OnDestroy.
 */
using UnityEngine;

public class CombatVisualEffect : MonoBehaviour
{
	[SerializeField] private GameObject m_particleEffectTemplate;

	private Pool<PooledParticleEffect> m_pool;

	private void Awake()
	{
		m_pool = new Pool<PooledParticleEffect>(m_particleEffectTemplate);
	}

	private void OnDestroy()
	{
		m_pool.Dispose();
	}

	/// <summary>
	/// With no position given, the effect plays at the world origin.
	/// </summary>
	public PooledParticleEffect Play(float? duration = null)
	{
		return Play(Vector3.zero, Quaternion.identity, duration);
	}

	public PooledParticleEffect Play(Vector3 position, float? duration = null)
	{
		return Play(position, Quaternion.identity, duration);
	}

	public PooledParticleEffect Play(Vector3 position, Quaternion rotation, float? duration = null)
	{
		PooledParticleEffect particleEffect = m_pool.GetObject();
		// This is fetched or added on every call because the same pooled instance may be reused by
		// either Play overload.
		CopyTransformPosition copyTransform = particleEffect.GetOrAddComponent<CopyTransformPosition>();

		particleEffect.name = string.Format("[POOLED_EFFECT]_{0}_{1}", gameObject.name, gameObject.GetInstanceID());
		particleEffect.transform.parent = null;
		// The parent is null at this point, so the local position and rotation are world values.
		particleEffect.transform.localPosition = position;
		particleEffect.transform.localRotation = rotation;
		// Clearing the target stops a reused instance from following a transform set by an earlier
		// attached Play call.
		copyTransform.Target = null;

		// When duration is null, the instance keeps whatever Duration it currently has.
		if (duration.HasValue)
        {
			particleEffect.Duration = duration.Value;
		}

		particleEffect.Play();
		return particleEffect;
	}

	public PooledParticleEffect Play(Transform sourceTransform, bool attachToTransform = false, float? duration = null)
	{
		// A missing source transform falls back to an unattached effect at the world origin.
		if (sourceTransform == null)
        {
			return Play(Vector3.zero, Quaternion.identity, duration);
        }

		PooledParticleEffect particleEffect = m_pool.GetObject();
		CopyTransformPosition copyTransform = particleEffect.GetOrAddComponent<CopyTransformPosition>();

		particleEffect.name = string.Format("[POOLED_EFFECT]_{0}_{1}", gameObject.name, gameObject.GetInstanceID());
		particleEffect.transform.parent = null;
		particleEffect.transform.localPosition = sourceTransform.position;
		particleEffect.transform.localRotation = sourceTransform.rotation;
		// When attached, CopyTransformPosition is given the source so the effect can track it;
		// otherwise the effect stays where it was placed.
		copyTransform.Target = attachToTransform ? sourceTransform : null;

		if (duration.HasValue)
		{
			particleEffect.Duration = duration.Value;
		}

		particleEffect.Play();
		return particleEffect;
	}
}
