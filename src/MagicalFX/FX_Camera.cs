/*
 * Registers itself as CameraEffect's camera on Start, then each frame oscillates around that start
 * position by a shake vector that Shake sets, negated, and that decays toward zero.
 */
using UnityEngine;
namespace  MagicalFX{
public class FX_Camera : MonoBehaviour {
	Vector3 startPosition;
	Vector3 forcePower;
	// Use this for initialization
	void Start () {
		CameraEffect.CameraFX = this;
		startPosition = transform.position;
	}

	public void Shake(Vector3 power)
	{
		forcePower = -power;
	}
	
	// Update is called once per frame
	void Update () {
		forcePower = Vector3.Lerp(forcePower,Vector3.zero,TimeManager.deltaTime*5);
		transform.position = startPosition+ new Vector3(Mathf.Cos(TimeManager.time*80)*forcePower.x,Mathf.Cos(TimeManager.time*80)*forcePower.y,Mathf.Cos(TimeManager.time*80)*forcePower.z);
	}
}
}
