/*
 * Moves a projectile in a straight line every frame from the moment it exists, whether or not it
 * has been fired. Only the collider is tied to firing: OnFired enables it, and OnExpired disables
 * it and forgets the attacker.
 */
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// A simple unguided projectile that has no physics or gravity.
/// This is only guided by a a direction vector and speed.
/// </summary>
public class ProjectileController : MonoBehaviour, IProjectileController
{
	[SerializeField][FormerlySerializedAs("relativeDirection")] private Vector3 m_direction;
	[SerializeField][FormerlySerializedAs("speed")] private float m_speed;

	private Character m_attacker;
	private Collider m_collider;

	/// <summary>
	/// Refers to whoever fired this projectile.
	/// </summary>
	public Character Attacker { get { return m_attacker; } }

	private void Awake()
	{
		m_collider = GetComponent<Collider>();
		// The collider stays off until OnFired, so the projectile cannot hit anything before
		// launch.
		m_collider.enabled = false;
	}
	
	private void Update()
	{
		// Movement is not gated, so an unfired active instance still drifts. For example,
		// direction (0,0,1) at speed 5 with a deltaTime of 0.1 moves it 0.5 units along its
		// forward axis.
		transform.position += transform.rotation * m_direction * m_speed * TimeManager.deltaTime;
	}

	#region IProjectileController implementation
	public void SetAttacker(Character attacker)
	{
		m_attacker = attacker;
	}

	public void OnFired()
	{
		m_collider.enabled = true;
	}

	public void OnRestored()
	{ }

	public void OnExpired()
	{
		m_collider.enabled = false;
		// Clearing the attacker keeps a reused instance from crediting the previous shooter.
		m_attacker = null;
	}
	#endregion

	private void Reset()
	{
		// These are the editor defaults: one unit per second along the local forward axis.
		m_direction = Vector3.forward;
		m_speed = 1f;
	}
}
