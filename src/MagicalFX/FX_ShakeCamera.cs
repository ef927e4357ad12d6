/*
 * On Start, sends Power as a one-time camera shake through CameraEffect.
 */
using UnityEngine;
namespace  MagicalFX{
public class FX_ShakeCamera : MonoBehaviour {
	public Vector3 Power = Vector3.up;

	void Start () 
	{
		CameraEffect.Shake(Power);
	}
	
}
}
