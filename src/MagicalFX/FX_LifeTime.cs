/*
 * Ends the object after LifeTime seconds: with no SpawnAfterDead, Start schedules Destroy;
 * otherwise Update polls TimeManager.time and, once expired, destroys it and spawns SpawnAfterDead
 * at its position.
 */
using UnityEngine;
namespace  MagicalFX{
public class FX_LifeTime : MonoBehaviour {
	public float LifeTime = 3;
	public GameObject SpawnAfterDead;
	float startTime;
	// Use this for initialization
	void Start () {
		if(SpawnAfterDead==null)
			Destroy(gameObject,LifeTime);
		else
		{
			startTime = TimeManager.time;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(SpawnAfterDead!=null&&TimeManager.time>startTime+LifeTime)
		{
			Destroy(gameObject);
			Instantiate(SpawnAfterDead,transform.position,SpawnAfterDead.transform.rotation);
		}
	}
}
}
