/*
 * Drives the action camera from a projectile. On release, a roll against m_chance may take a
 * random preset from the camera instance, call its Shoot and sweep the long detector ray for
 * enemies. Until an enemy is hit, Update probes a short forward ray every frame. Hits arrive
 * through the ProjectileStatus Collided event, which is subscribed on release and removed on
 * destroy. Only Enemy-tagged targets of a Player shooter count.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System;

[RequireComponent( typeof( Rigidbody ) )]
public class AS_Bullet : MonoBehaviour, AS_IBullet
{
	#region :::::::::: VARIABLES
	
	[FormerlySerializedAs("RunningRaylength"), SerializeField] private float m_runningRaylength	= 40f;
	[FormerlySerializedAs("DetectorLength"), SerializeField] private float m_detectorLength		= 2000f;
	[SerializeField, FormerlySerializedAs("ShooterTag")] private string m_shooterTag			= "Player";
	[Range( 1, 100 ), SerializeField, FormerlySerializedAs("Chance")] private int m_chance		= 1;
	
	// Internal variables
	AS_ActionPreset m_actionPreset;
	private bool m_hitEnemy;
	
	#endregion


	#region :::::::::: EVENT FUNCTIONS
	
	public void OnRelease()
	{
		// The int Range excludes its max, so roll is 1 to 100: m_chance 1 triggers 1% of releases
		// and 100 triggers all of them.
		int roll = UnityEngine.Random.Range( 0, 100 ) + 1;
		if ( roll <= this.m_chance )
		{
			AS_ActionCamera actionCamera = AS_ActionCamera.GetInstance();
			if ( actionCamera != null )
			{
				m_actionPreset = actionCamera.GetRandomActionPreset();
				if ( m_actionPreset != null )
				{
					m_actionPreset.Shoot( gameObject );
				}
			}
			
			m_hitEnemy = false;
			if ( m_actionPreset )
			{
				this.FirstDetectTarget();
			}
		}
		
		var projectileStatus = GetComponent<ProjectileStatus>();
		if(projectileStatus != null)
		{
			projectileStatus.Collided += OnBulletHit;
		}
	}
	
	void OnDestroy()
	{
		var projectileStatus = GetComponent<ProjectileStatus>();
		if(projectileStatus != null)
		{
			projectileStatus.Collided -= OnBulletHit;
		}

		// Lets the preset stop camera effects if this bullet vanished without hitting an enemy.
		if ( m_actionPreset )
		{
			m_actionPreset.OnBulletDestroy();
		}
	}
	
	void Update()
	{
		if ( !m_hitEnemy )
		{
			if ( m_actionPreset )
			{
				RunningDetectTarget();
			}
		}
	}

	#endregion

	#region :::::::::: METHODS - Private

	void RunningDetectTarget()
	{
		RaycastHit hit; 
		// This runs every frame, so the preset may be told about the same enemy many times.
		if ( Physics.Raycast( transform.position, transform.forward, out hit, m_runningRaylength ) ) 
		{
			if ( hit.collider )
			{
				if ( hit.collider.tag == "Enemy" && m_shooterTag == "Player" && hit.collider.GetComponent<AS_BulletHiter>() )
				{
					AS_BulletHiter bulletHiter = hit.collider.gameObject.GetComponent<AS_BulletHiter>();
					if ( m_actionPreset )
						m_actionPreset.TargetDetected( this, bulletHiter, hit.point );
				}
			}
		}		
	}

	void FirstDetectTarget()
	{
		// RaycastAll gives hits in no set order, so FirstDetected may run once per enemy collider,
		// and the last call decides the look-at target.
		RaycastHit[] hits = Physics.RaycastAll ( transform.position, transform.forward, m_detectorLength ); 
		for ( int i = 0; i < hits.Length; ++i )
		{ 
			RaycastHit hit = hits[ i ];
			if ( hit.collider )
			{
				if ( hit.collider.tag == "Enemy" && m_shooterTag == "Player" && hit.collider.GetComponent<AS_BulletHiter>() )
				{
					AS_BulletHiter bulletHiter = hit.collider.gameObject.GetComponent<AS_BulletHiter>();
					if ( m_actionPreset )
						m_actionPreset.FirstDetected( this, bulletHiter, hit.point );
				}
			}
		}
	}

	void OnBulletHit(ProjectileStatus projectileStatus, Character enemyCharacter)
	{
		var target = enemyCharacter.gameObject;

		// Non-enemy collisions return early, leave m_hitEnemy false, and running detection
		// continues.
		if (target.tag != "Enemy" || m_shooterTag != "Player")
			return;

		var bulletHiter   = target.GetComponent<AS_BulletHiter>();
		m_hitEnemy	      = true;
		
		// The bullet's current position stands in as the hit point.
		if (m_actionPreset && bulletHiter)
			m_actionPreset.TargetHit(this, bulletHiter, transform.position);
	}

	void OnSetShooterTag( string tag )
	{
		m_shooterTag = tag;
	}

	#endregion
	
	#region :::::::::: GETSETS - AS_IBullet interface	
	
	/// <summary>
	/// Explicit implementations hand the component's own object and transform to interface users.
	/// </summary>
	GameObject AS_IBullet.gameObject
	{
		get { return this.gameObject; }
	}
	
	Transform AS_IBullet.transform
	{
		get { return this.transform; }
	}
	
	#endregion
}
