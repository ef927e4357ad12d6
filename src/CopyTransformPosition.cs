/*
 * Every frame, snaps this object's world position and rotation to the target's, and does nothing
 * while no target is set.
 */
using UnityEngine;

public class CopyTransformPosition : MonoBehaviour
{
	public Transform Target
	{
		get { return m_target; }
		set { m_target = value; }
	}
	[SerializeField]
	private Transform m_target;
	
	private void Update()
	{
		if(m_target != null)
		{
			transform.position = m_target.position;
			transform.rotation = m_target.rotation;
		}
	}
}
