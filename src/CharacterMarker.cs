/*
 * Keeps a marker volume on a character (center, radius, height and colors) and draws it in the
 * Scene view as a box in local space plus a facing arrow; the public properties only wrap the
 * serialized fields.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;

public class CharacterMarker : MonoBehaviour
{
	public Vector3 Center
	{
		get { return m_center; }
		set { m_center = value; }
	}
	
	public float Radius
	{
		get { return m_radius; }
		set { m_radius = value; }
	}
	
	public float Height
	{
		get { return m_height; }
		set { m_height = value; }
	}
	
	public Color MarkerColor
	{
		get { return m_markerColor; }
		set { m_markerColor = value; }	
	}
	
	public Color ArrowColor
	{
		get { return m_arrowColor; }
		set { m_arrowColor = value; }
	}
	
	public bool DrawGizmo
	{
		get { return m_drawGizmo; }
		set { m_drawGizmo = value; }
	}
	
	#region Fields
	[SerializeField] Vector3 m_center;
	[SerializeField] float m_radius;
	[SerializeField] float m_height;
	
	[SerializeField] bool m_drawGizmo = true;
	
	/// <summary>
	/// FormerlySerializedAs keeps marker colors that were saved under the old field name m_color
	/// when scenes load.
	/// </summary>
	[FormerlySerializedAs("m_color"), SerializeField] Color m_markerColor = new Color32(48, 210, 56, 150);
	[SerializeField] Color m_arrowColor = new Color32(210, 48, 56, 150);
	#endregion
	
	#region Methods
	// Call when gameobject is created or Reset is calelled
	void Reset ()
	{
		m_markerColor = new Color32(48, 210, 56, 150);
		m_arrowColor = new Color32(210, 48, 56, 150);
		m_center = new Vector3(0f, 0.92f, 0f);
		m_radius = 0.3f;
		m_height = 1.7f;
		m_drawGizmo = true;
	}
	
	void OnDrawGizmos ()
	{
		Color previousColor = Gizmos.color;
		Gizmos.color = m_markerColor;
		
		if (m_drawGizmo)
		{
			Matrix4x4 previousMatrix = Gizmos.matrix;
			// Drawing in the object's local space makes the box follow its rotation and scale;
			// with the Reset values it is 0.6 wide and deep and 1.7 tall, centered 0.92 up.
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.DrawCube(m_center, new Vector3(m_radius * 2f, m_height, m_radius * 2f));
			Gizmos.matrix = previousMatrix;
		}
		
		// The arrow is drawn even when DrawGizmo is off, starting radius units ahead of the center
		// offset along forward.
		Utility.GizmoDrawArrow(transform.position + m_center + transform.forward * m_radius, transform.forward * 0.75f, m_arrowColor, 0.5f, 20f);
		Gizmos.color = previousColor;
	}
	#endregion
}
