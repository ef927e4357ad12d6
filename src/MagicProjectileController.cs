/*
 * Moves a projectile in a straight line, but only after it has been fired. OnFired switches on
 * movement and the collider together. OnExpired switches both off and forgets the attacker, so an
 * idle pooled instance neither moves nor hits anything.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// A simple unguided projectile that has no physics or gravity.
/// This is only guided by a a direction vector and speed.
/// </summary>
public class MagicProjectileController : MonoBehaviour, IProjectileController
{
	[SerializeField][FormerlySerializedAs("relativeDirection")] private Vector3 m_direction;
	[SerializeField][FormerlySerializedAs("speed")] private float m_speed;

	private Character m_attacker;
	private Collider m_collider;
	private bool m_hasBeenReleased;

	/// <summary>
	/// Refers to whoever fired this projectile.
	/// </summary>
	public Character Attacker { get { return m_attacker; } }

	private void Awake()
	{
		m_collider = GetComponent<Collider>();
		// The collider stays off until OnFired, so an unfired instance cannot trigger hits.
		m_collider.enabled = false;
		m_hasBeenReleased = false;
	}
	
	private void Update()
	{
		if (m_hasBeenReleased)
        {
			// The direction is local, because it is rotated by the current rotation. For example,
			// direction (0,0,1), speed 10 and a deltaTime of 0.02 move the projectile 0.2 units
			// along its forward axis each frame.
			transform.position += transform.rotation * m_direction * m_speed * TimeManager.deltaTime;
		}
	}

	#region IProjectileController implementation
	public void SetAttacker(Character attacker)
	{
		m_attacker = attacker;
	}

	public void OnFired()
	{
		m_hasBeenReleased = true;
		m_collider.enabled = true;
	}

	public void OnRestored()
	{
	}

	public void OnExpired()
	{
		// Resetting all three values returns the instance to its unfired state for reuse.
		m_hasBeenReleased = false;
		m_collider.enabled = false;
		m_attacker = null;
	}
	#endregion

	/// <summary>
	/// These are the editor defaults: one unit per second along the local forward axis.
	/// </summary>
	private void Reset()
	{
		m_direction = Vector3.forward;
		m_speed = 1f;
	}
}
