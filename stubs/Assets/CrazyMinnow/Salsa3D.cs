// Stand-in for SALSA's Salsa3D lip-sync component: plays a clip through its audio source (no face
// is animated here).
using UnityEngine;

namespace CrazyMinnow.SALSA
{
	public class Salsa3D : MonoBehaviour
	{
		public AudioSource audioSrc;

		public void SetAudioClip (AudioClip clip)
		{
			audioSrc.clip = clip;
		}

		public void Play ()
		{
			audioSrc.Play ();
		}
	}
}
