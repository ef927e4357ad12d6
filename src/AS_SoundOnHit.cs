/*
 * Plays one random clip at start and keeps the pitch matched to TimeManager.timeScale every frame,
 * floored at 0.5 so slow motion can't drop it further.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class AS_SoundOnHit : MonoBehaviour 
{	
	private AudioSource audiosource;
	public AudioClip[] Sounds;
	
	void Start () 
	{
		audiosource = GetComponent<AudioSource>();
		if(audiosource != null)
		{
			if(Sounds != null && Sounds.Length > 0)
			{
				audiosource.pitch = TimeManager.timeScale;
				if(audiosource.pitch < 0.5f)
					audiosource.pitch = 0.5f;
				// The int Range excludes its max, so every index is valid.
				audiosource.PlayOneShot(Sounds[Random.Range(0, Sounds.Length)]);
			}
		}
	}
	
	void Update () 
	{
		if(audiosource != null)
		{
			if(Sounds != null && Sounds.Length > 0)
			{
				audiosource.pitch = TimeManager.timeScale;
				if(audiosource.pitch < 0.5f)
					audiosource.pitch = 0.5f;
			}
		}
	}
}
