// Stand-in for UMA's UMADynamicAvatar: the component that owns an avatar's UMAData and asks the
// generator to build it.
using UnityEngine;

namespace UMA
{
	public class UMADynamicAvatar : MonoBehaviour
	{
		public UMAGeneratorBase umaGenerator;
		public UMAData umaData;
		public RuntimeAnimatorController animationController;

		/// <summary>
		/// Gives the avatar its UMAData with an empty recipe.
		/// </summary>
		public void Initialize ()
		{
			if (umaData == null)
			{
				umaData = gameObject.AddComponent<UMAData> ();
			}
			umaData.umaGenerator = umaGenerator;
		}

		/// <summary>
		/// Marks the avatar dirty; its generator builds it on its next Update.
		/// </summary>
		public void Show ()
		{
			umaData.dirty = true;
			umaGenerator.AddDirtyUMA (umaData);
		}
	}
}
