using UnityEngine;
namespace  MagicalFX{
public class FX_Rotation : MonoBehaviour {
	public Vector3 Speed = Vector3.up;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		// Degrees per physics step, so spin speed follows the fixed timestep rather than frame
		// rate.
		transform.Rotate(Speed);
	}
}
}
