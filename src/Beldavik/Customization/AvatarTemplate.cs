using System;
using UnityEngine;
using UMA;

namespace Beldavik.Customization
{
	/// <summary>
	/// The base body of a race: its default DNA and the parts used where a recipe has none.
	/// </summary>
	public class AvatarTemplate : ScriptableObject
	{
		[Serializable]
		public class DnaValues
		{
			public UMADnaHumanoid humanoidDNA = new UMADnaHumanoid ();
		}
		
		public RaceData race;
		
		public DnaValues dna = new DnaValues ();
		
		public AvatarSlot skin;
		
		public AvatarSlot torso;
		
		public AvatarSlot hands;
		
		public AvatarSlot legs;
		
		public AvatarSlot feet;
		
		public AvatarSlot head;
		
		public AvatarSlot eyes;
		
		public AvatarSlot innerMouth;
		
		public AvatarSlot eyebrows;
		
		public AvatarSlot faceMarking;
		
		public AvatarSlot underwear;
	}
}
