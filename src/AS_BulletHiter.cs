/*
 * Marks an object as a bullet target and supplies the objects the action camera follows and looks
 * at, plus its Character. Awake fills any unset field with this object or its Character component.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class AS_BulletHiter : MonoBehaviour, AS_IBulletHiter 
{
	#region :::::::::: VARIABLES
	
	[SerializeField, FormerlySerializedAs("FollowTarget")] private GameObject m_followTarget;
	[SerializeField, FormerlySerializedAs("LookAtTarget")] private GameObject m_lookAtTarget;
	[SerializeField] private Character m_character;
		
	#endregion

	#region :::::::::: GETSETS - AS_IBulletHiter interface

	public GameObject FollowTarget { get{ return this.m_followTarget; } }
	public GameObject LookAtTarget { get{ return this.m_lookAtTarget; } }
	public Character  Character	   { get{ return this.m_character;	   } }
 
	#endregion

	#region :::::::::: EVENTS FUNCTIONS
	
 	void Awake()
	{
		if ( m_followTarget == null )
		{
			m_followTarget = this.gameObject;
		}
		if ( m_lookAtTarget == null )
		{
			m_lookAtTarget = this.gameObject;
		}
		if ( m_character == null )
		{
			m_character = GetComponent<Character>();
		}
	}
	
	public virtual void OnHit( RaycastHit hit, AS_Bullet bullet ){}
	
	/// <summary>
	/// Editor defaults: a child named hit_marker, when present, becomes the look-at point instead
	/// of the object itself.
	/// </summary>
	void Reset()
	{
		Transform markerHit = this.transform.Find ("hit_marker");
		m_followTarget = this.gameObject;
		m_lookAtTarget = ( markerHit != null ) ? markerHit.gameObject : this.gameObject;
		m_character	   = this.GetComponent<Character>();
	}

	#endregion
}
