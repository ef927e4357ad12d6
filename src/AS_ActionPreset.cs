/*
 * Base ScriptableObject whose virtual hooks turn a bullet's events into state on the linked action
 * camera. Detections set Detected and the look-at root, and a hit also sets HitTarget and the hit
 * position. Destruction without a hit stops the camera and slow motion. Every hook does nothing
 * until a camera is linked through Initialize or the property.
 */
using UnityEngine;

public class AS_ActionPreset : ScriptableObject
{	
	#region Variables
	
	AS_ActionCamera actionCamera;

	// GETSETS
	public AS_ActionCamera ActionCamera
	{
		get{ return actionCamera; }
		set{ actionCamera = value; }
	}
	
	#endregion

	#region Methods - Virtuals
	
	public void Initialize( AS_ActionCamera actionCamera  )
	{
		this.actionCamera = actionCamera;
	}
	
	public virtual void Shoot( GameObject bullet )
	{		
	}
	
	public virtual void FirstDetected( AS_IBullet bullet, AS_IBulletHiter target, Vector3 point )
	{
		if ( actionCamera != null )
		{
			actionCamera.Detected = true;
			actionCamera.ObjectLookAtRoot = target.LookAtTarget;
		}
	}
	
	public virtual void TargetDetected( AS_IBullet bullet, AS_IBulletHiter target, Vector3 point )
	{
		if ( actionCamera != null )
		{
			actionCamera.Detected = true;
			actionCamera.ObjectLookAtRoot = target.LookAtTarget;
		}	
	}
	
	public virtual void TargetHit( AS_IBullet bullet, AS_IBulletHiter target, Vector3 point )
	{
		if ( actionCamera != null )
		{
			actionCamera.HitTarget = true;
			actionCamera.ObjectLookAtRoot = target.LookAtTarget;
			actionCamera.PositionHit = point;
		}		
	}
	
	/// <summary>
	/// A hit keeps the camera action running after the bullet is gone.
	/// </summary>
	public virtual void OnBulletDestroy()
	{
		if ( actionCamera != null )
		{
			if ( !actionCamera.HitTarget )
			{
				actionCamera.StopCameraAction();
				actionCamera.StopSlowMotionAction();
			}
		}
	}
	
	#endregion
	
	#region Methods
	
	/// <summary>
	/// Returns the first collider point straight below, or position unchanged when the scene has no
	/// Terrain or nothing is hit below.
	/// </summary>
	protected Vector3 PositionOnTerrain( Vector3 position )
	{
		RaycastHit hit;
		Vector3 col = position;
		
		Terrain terrain = FindObjectOfType<Terrain>();
		if ( terrain && Physics.Raycast( position, -Vector3.up, out hit ) )
			col = hit.point;
		
		return col;
	}
	
	protected Vector3 TerrainFloor( Vector3 position )
	{
		Vector3 overTerrain = position;
		
		// Casting from 100 units up also finds ground above position: position y=5 with ground at
		// y=8 gives y=9, while ground at y=3 leaves position as it is.
		Vector3 floor = PositionOnTerrain( position + Vector3.up * 100f );
		if ( floor.y > position.y )
			overTerrain =  new Vector3( position.x, floor.y + 1f, position.z );
		
		return overTerrain;
	}
	
	#endregion
}
