using UnityEngine;

namespace  MagicalFX{
[RequireComponent(typeof(Rigidbody))]
public class FX_AddForceForward : MonoBehaviour {
	public float Force=300;
	// Use this for initialization
	void Start () {
			Rigidbody body = GetComponent<Rigidbody>();
			if (body){
				// A single push along the spawn-time forward, applied only once in Start.
				body.AddForce(transform.forward * Force);
			}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}}
