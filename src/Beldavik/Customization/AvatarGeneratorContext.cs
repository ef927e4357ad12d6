using UnityEngine;
using UMA;

namespace Beldavik.Customization
{
	/// <summary>
	/// The scene's shared avatar setup: the UMA generator every avatar builder uses.
	/// </summary>
	public class AvatarGeneratorContext : MonoBehaviour
	{
		private static AvatarGeneratorContext s_instance;
		
		[SerializeField] private UMAGeneratorBase m_umaGenerator;
		
		public UMAGeneratorBase UMAGenerator
		{
			get
			{
				return m_umaGenerator;
			}
		}
		
		/// <summary>
		/// The context in the scene, found on first use.
		/// </summary>
		public static AvatarGeneratorContext GetInstance ()
		{
			if (s_instance == null)
			{
				s_instance = FindObjectOfType<AvatarGeneratorContext> ();
			}
			return s_instance;
		}
	}
}
