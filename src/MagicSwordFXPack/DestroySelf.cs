/*
 * Counts time through TimeManager.deltaTime and deactivates, rather than destroys, the object once
 * timeout is exceeded, restarting the counter at zero.
 */
using UnityEngine;

namespace MagicSwordFXPack
{
	public class DestroySelf : MonoBehaviour {
		public float timeout=0.5f;
		private float time=0;
		
		// Update is called once per frame
		void Update () {
			time+=TimeManager.deltaTime;
			if(time>timeout)
			{
				time=0;
				gameObject.SetActive(false);
			}
		}

		public void SetTimeOut(float t)
		{
			timeout=t;
		}

		public void ResetTime()
		{
			time=0;
		}
	}
}
