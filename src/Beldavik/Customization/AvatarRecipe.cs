using UnityEngine;
using UMA;

namespace Beldavik.Customization
{
	/// <summary>
	/// A saved avatar: its template, the parts and overlays chosen over it, and its DNA. A null
	/// part is taken from the template.
	/// </summary>
	public class AvatarRecipe : ScriptableObject
	{
		public GameObject prefab;
		
		public RuntimeAnimatorController animatorController;
		
		public AvatarTemplate avatarTemplate;
		
		public AvatarSlot torso;
		
		public AvatarSlot legs;
		
		public AvatarSlot hands;
		
		public AvatarSlot feet;
		
		public AvatarSlot helmet;
		
		public AvatarSlot shoulders;
		
		public AvatarOverlay bodyType = new AvatarOverlay ();
		
		public AvatarOverlay faceType = new AvatarOverlay ();
		
		public AvatarOverlay eyebrows = new AvatarOverlay ();
		
		public AvatarOverlay faceMarkings = new AvatarOverlay ();
		
		public AvatarHair hair = new AvatarHair ();
		
		public AvatarHair beard = new AvatarHair ();
		
		public AvatarSlot[] accessories = new AvatarSlot[0];
		
		public UMADnaHumanoid humanoidDNA = new UMADnaHumanoid ();
	}
}
