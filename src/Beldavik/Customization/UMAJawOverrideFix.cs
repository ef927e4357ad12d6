/*
 * Every LateUpdate, after animation runs, pins the jaw bone to a fixed local position and Euler
 * rotation.
 */
using UnityEngine;

namespace Beldavik.Customization
{
	public class UMAJawOverrideFix : MonoBehaviour
	{
		public Transform jawBone;
		
		public Vector3 localPosition;
		
		public Vector3 eulerAngles;
		
		void LateUpdate ()
		{
			jawBone.localPosition = localPosition;
			jawBone.localRotation = Quaternion.Euler (eulerAngles);
		}
	}
}
