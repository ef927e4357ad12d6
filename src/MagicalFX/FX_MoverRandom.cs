/*
 * Drifts the object each frame along m_direction in its local axes at m_speed, plus a jitter
 * velocity drawn fresh every frame within ±m_noise on world axes. ResetPosition returns it to the
 * local position recorded in Awake.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace  MagicalFX{
	public class FX_MoverRandom : MonoBehaviour {
		[SerializeField]
		[FormerlySerializedAs("Speed")]
		private float m_speed = 1f;
		[FormerlySerializedAs("Noise")]
		[SerializeField]
		private Vector3 m_noise = Vector3.zero;
		[SerializeField]
		private Vector3 m_direction = Vector3.forward;
		
		private Vector3 m_startPosition;
		
		void Awake()
		{
			m_startPosition = transform.localPosition;
		}
		
		void Update()
		{
			Vector3 velocity = new Vector3(Random.Range(-m_noise.x,m_noise.x),Random.Range(-m_noise.y,m_noise.y),Random.Range(-m_noise.z,m_noise.z));

			transform.position += transform.TransformDirection(m_direction) * m_speed * TimeManager.deltaTime;
			transform.position += velocity * TimeManager.deltaTime;
		}

		public void ResetPosition()
		{
			transform.localPosition = m_startPosition;
		}
		
	}
}
