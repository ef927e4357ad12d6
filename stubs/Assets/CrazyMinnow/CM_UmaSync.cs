// Stand-in for SALSA's UMA sync: links a Salsa3D to a generated UMA avatar.
using UnityEngine;

namespace CrazyMinnow.SALSA.UMA
{
	public class CM_UmaSync : MonoBehaviour
	{
		public Salsa3D salsa3D;
		public global::UMA.UMADynamicAvatar umaDynamicAvatar;

		/// <summary>
		/// Called once the avatar is built. Nothing is drawn, so there are no face shapes to bind;
		/// the Salsa3D on this object is taken when none is assigned.
		/// </summary>
		public void CharacterCreated ()
		{
			if (salsa3D == null)
			{
				salsa3D = GetComponent<Salsa3D> ();
			}
		}
	}
}
