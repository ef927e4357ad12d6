/*
 * Snaps the object to the ground below a point. A downward raycast from the point plus
 * m_raycastOffset against m_collisionMask, ignoring triggers, places it at the hit plus Offset and
 * turns its up axis onto the surface normal. Without a hit, Offset is applied to the point and the
 * rotation is kept. Start does this from the object's own position when SpawnOnStart is set.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace MagicalFX
{
	public enum SpawnMode
	{
		Spawnwise, 
		PostSpawn, 
		None, 
		Static
	}
	
	public class FX_Position : MonoBehaviour 
	{
		[SerializeField]
		[FormerlySerializedAs("Offset")]
		private Vector3 m_offset;
		[SerializeField]
		private Vector3 m_raycastOffset; 
		[FormerlySerializedAs("Mode")]
		[SerializeField]
		private SpawnMode m_spawnMode;
		[FormerlySerializedAs("Normal")]
		[SerializeField]
		private bool m_spawnOnStart;
		[SerializeField]
		private LayerMask m_collisionMask = 1;
		
		#region Properties
		
		public Vector3 Offset {
			get { return m_offset; }
			set { m_offset = value; }
		}
		
		public SpawnMode SpawnMode {
			get { return m_spawnMode; }
			set { m_spawnMode = value; }
		}
		
		public bool SpawnOnStart {
			get { return m_spawnOnStart; }
			set { m_spawnOnStart = value; }
		}
		
		#endregion
		
		private void Start()
		{
			if(m_spawnOnStart)
			{
				SpawnNormal();
			}
		}
		
		public void SpawnNormal()
		{
			SpawnNormal(transform.position);
		}
		
		public void SpawnNormal(Vector3 position)
		{
			RaycastHit hit;
			// The ray has unlimited length, so a collider in the mask at any depth below counts as
			// ground.
			if (Physics.Raycast(position + m_raycastOffset, -Vector3.up, out hit, Mathf.Infinity, m_collisionMask.value, QueryTriggerInteraction.Ignore))
			{
				transform.position = hit.point + Offset;
				transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
			}
			else 
				transform.position = position + Offset;
			
		}
		
		private void Reset()
		{
			// Reset runs when the component is added or reset in the editor; this offset places
			// the object 0.001 units above the hit point.
			m_offset = new Vector3(0,0.001f,0);
			m_spawnMode = SpawnMode.Static;
			m_spawnOnStart = false;
			m_collisionMask = 1;
		}
	}
}
