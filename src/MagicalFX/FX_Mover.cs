/*
 * Moves the object along its forward axis at Speed per second after a random starting rotation of
 * up to ±Noise degrees per axis. Each LateUpdate eases the rotation back toward the pre-noise
 * forward direction by the Damping fraction.
 */
using UnityEngine;
namespace  MagicalFX{
[RequireComponent(typeof(Rigidbody))]
public class FX_Mover : MonoBehaviour {
	
	Quaternion direction;
	public float Speed = 1;
	public Vector3 Noise = Vector3.zero ;
	public float Damping = 0.3f;
	// Use this for initialization
	void Start () {
		direction = Quaternion.LookRotation(transform.forward * 1000);
		transform.Rotate(new Vector3(Random.Range(-Noise.x,Noise.x),Random.Range(-Noise.y,Noise.y),Random.Range(-Noise.z,Noise.z)));
	}
	
	// Update is called once per frame
	void LateUpdate () {
		transform.rotation = Quaternion.Lerp(transform.rotation, direction, Damping);
		transform.position += transform.forward * Speed * TimeManager.deltaTime;
	}
}

}
