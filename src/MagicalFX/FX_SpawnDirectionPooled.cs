/*
 * Lays a line of pooled particle fragments outward from the object along m_direction, one per
 * tick, and later removes them one per tick. Play starts Spawning, where Update places a fragment
 * every m_spawnFrequency seconds until all are out or an obstacle stops the line. Spawned then
 * waits m_duration, and Stop starts Despawning at m_despawnFrequency. Fragments come from a Pool
 * built on m_template in Awake, which OnDestroy disposes.
 */
using UnityEngine;

namespace MagicalFX
{
	public class FX_SpawnDirectionPooled : MonoBehaviour 
	{
		private enum State
		{
			Spawning, Despawning, Spawned, Despawned
		}
		
		[SerializeField]
		private GameObject m_template;
		[SerializeField]
		private string m_fragmentName;
		[SerializeField]
		private Vector3 m_direction;
		[SerializeField]
		private int m_numberOfFragments; 
		[SerializeField]
		private float m_spawnFrequency;
		[SerializeField]
		private float m_despawnFrequency;
		[SerializeField]
		private float m_spacing;
		[SerializeField]
		private float m_duration;
		[SerializeField]
		private float m_maxStepHeight;
		[SerializeField]
		private LayerMask m_collisionMask;
		[SerializeField]
		private bool m_playOnStart;
		
		private Pool<PooledParticleEffect> m_fragmentPool;
		/// <summary>
		/// Holds the live fragment at each index, or null where there is none; its length is fixed
		/// in Awake from m_numberOfFragments.
		/// </summary>
		private PooledParticleEffect[] m_fragments;
		private Vector3? m_lastFragmentPosition;
		/// <summary>
		/// Next index to spawn while Spawning, or to stop while Despawning; it is reset to 0 on
		/// each transition.
		/// </summary>
		private int m_spawnCounter;
		private float m_nextTickTime;
		private float m_timeToDespawn;
		
		private State m_state;
		
		private void Awake()
		{
			m_fragmentPool = new Pool<PooledParticleEffect>(m_template);
			m_fragments = new PooledParticleEffect[m_numberOfFragments];
			m_spawnCounter = 0;
			m_state = State.Despawned;
			m_lastFragmentPosition = null;
		}
		
		private void Start()
		{
			if(m_playOnStart)
			{
				Play();
			}
		}
		
		private void OnDestroy()
		{
			for(int i = 0; i < m_fragments.Length; i++)
			{
				m_fragments[i] = null;
			}
			m_fragmentPool.Dispose();
		}
		
		private void Update()
		{
			// Only Spawning and Despawning tick; with a frequency of 0 they advance one fragment
			// per frame.
			if(TimeManager.time >= m_nextTickTime)
			{
				switch(m_state)
				{
				case State.Spawning:
					UpdateSpawningState();
					m_nextTickTime = TimeManager.time + m_spawnFrequency;
					break;
				case State.Despawning:
					UpdateDespawningState();
					m_nextTickTime = TimeManager.time + m_despawnFrequency;
					break;
				}
			}
			
			// Spawned lasts m_duration from the last placement or blocked step, then Stop begins
			// despawning.
			if(m_state == State.Spawned)
			{
				if(TimeManager.time >= m_timeToDespawn)
				{
					Stop();
				}
			}
		}
		
		private void UpdateSpawningState()
		{
			if(m_spawnCounter < m_fragments.Length)
			{
				Vector3? fragmentPosition = GetFragmentPosition(m_spawnCounter, m_lastFragmentPosition);
				// A blocked step ends spawning early, and the remaining slots stay null.
				if(fragmentPosition == null)
				{
					m_state = State.Spawned;
					m_timeToDespawn = TimeManager.time + m_duration;
				}
				else
				{
					m_fragments[m_spawnCounter] = m_fragmentPool.GetObject();
					m_fragments[m_spawnCounter].gameObject.name = string.Format("[POOLED_EFFECT]_{0}_{1}", m_fragmentName, gameObject.GetInstanceID());
					m_fragments[m_spawnCounter].transform.position = (Vector3)fragmentPosition;
					m_fragments[m_spawnCounter].AutoExpire = false;
					m_fragments[m_spawnCounter].Play();
					m_lastFragmentPosition = m_fragments[m_spawnCounter].transform.position;
					
					m_spawnCounter++;
					if(m_spawnCounter >= m_fragments.Length)
					{
						m_state = State.Spawned;
						m_timeToDespawn = TimeManager.time + m_duration;
					}
				}
			}
		}
		
		private void UpdateDespawningState()
		{
			if(m_spawnCounter < m_fragments.Length)
			{
				if(m_fragments[m_spawnCounter] != null)
				{
					m_fragments[m_spawnCounter].Stop();
					m_fragments[m_spawnCounter] = null;
				}
				
				m_spawnCounter++;
				if(m_spawnCounter >= m_fragments.Length)
				{
					m_state = State.Despawned;
				}
			}
			else
			{
				m_state = State.Despawned;
			}
		}
		
		public void Play()
		{
			// Ignored while Spawning or Spawned; otherwise ForceDespawn stops any fragments left
			// mid-despawn, and spawning restarts from index 0 on the next Update.
			if(m_state == State.Despawning || m_state == State.Despawned)
			{
				ForceDespawn();
				m_spawnCounter = 0;
				m_state = State.Spawning;
				m_nextTickTime = TimeManager.time;
				m_lastFragmentPosition = null;
			}
		}
		
		public void Stop()
		{
			// Stopping while Spawning cuts the line short; removal begins at index 0 on the next
			// Update.
			if(m_state == State.Spawning || m_state == State.Spawned)
			{
				m_spawnCounter = 0;
				m_state = State.Despawning;
				m_nextTickTime = TimeManager.time;
			}
		}
		
		/// <summary>
		/// Returns null when a collider in m_collisionMask lies within m_spacing ahead. The ray is
		/// cast from m_maxStepHeight above the previous position, so for a level direction shorter
		/// obstacles do not block. Example: an unrotated object, direction forward, spacing 2, last
		/// fragment at (0,0,4) and a clear ray give (0,0,6).
		/// </summary>
		private Vector3? GetFragmentPosition(int fragmentIndex, Vector3? lastFragmentPosition)
		{
			Vector3? fragmentPosition = null;
			
			if(lastFragmentPosition != null)
			{
				Vector3 dirVec = Vector3.Normalize(transform.TransformDirection(m_direction));
				if(!Physics.Raycast(lastFragmentPosition.Value + Vector3.up * m_maxStepHeight, dirVec, m_spacing, (int)m_collisionMask))
				{
					fragmentPosition = lastFragmentPosition.Value + dirVec * m_spacing;
				}
			}
			else if(fragmentIndex > 0)
			{
				Vector3 previousPosition = transform.TransformPoint(m_direction.normalized * (float)(fragmentIndex - 1) * m_spacing);
				Vector3 dirVec = Vector3.Normalize(transform.TransformDirection(m_direction));
				if(!Physics.Raycast(previousPosition + Vector3.up * m_maxStepHeight, dirVec, m_spacing, (int)m_collisionMask))
				{
					fragmentPosition = previousPosition + dirVec * m_spacing;
				}
			}
			else
			{
				// The index is 0 here, so the first fragment sits at the object's own position,
				// with no obstacle check.
				fragmentPosition = transform.TransformPoint(m_direction.normalized * (float)fragmentIndex * m_spacing);
			}
			
			return fragmentPosition;
		}
		
		private void ForceDespawn()
		{
			for(int i = 0; i < m_fragments.Length; i++)
			{
				if(m_fragments[i] != null)
				{
					m_fragments[i].Stop();
				}
				m_fragments[i] = null;
			}
			
			m_spawnCounter = 0;
			m_state = State.Despawned;
		}
		
		private void Reset()
		{
			m_numberOfFragments = 0;
			m_spawnFrequency = 0f;
			m_despawnFrequency = 0f;
			m_template = null;
			m_duration = 0f;
			m_direction = Vector3.forward;
			m_playOnStart = false;
		}
	}
}
