// Stand-in for UMA's UMAData: an avatar's recipe (race, DNA, slots) and the events raised when the
// generator has built it. Nothing is drawn; the recipe's slot list is the built state.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
	public class UMAData : MonoBehaviour
	{
		public event Action<UMAData> OnCharacterCreated;
		public event Action<UMAData> OnCharacterUpdated;

		public UMAGeneratorBase umaGenerator;
		public UMARecipe umaRecipe = new UMARecipe ();
		/// <summary>True from Show until the generator has built the avatar.</summary>
		public bool dirty;

		bool m_created;

		public T GetDna<T> () where T : UMADnaHumanoid
		{
			foreach (UMADnaHumanoid dna in umaRecipe.dna)
			{
				if (dna is T found)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Called by the generator: sets the animator controller and raises OnCharacterCreated the
		/// first time, OnCharacterUpdated after that.
		/// </summary>
		internal void Build ()
		{
			UMADynamicAvatar avatar = GetComponent<UMADynamicAvatar> ();
			if (avatar != null && avatar.animationController != null)
			{
				Animator animator = GetComponent<Animator> () ?? gameObject.AddComponent<Animator> ();
				animator.runtimeAnimatorController = avatar.animationController;
			}
			dirty = false;
			if (!m_created)
			{
				m_created = true;
				OnCharacterCreated?.Invoke (this);
			}
			else
			{
				OnCharacterUpdated?.Invoke (this);
			}
		}

		public class UMARecipe
		{
			public RaceData raceData;
			public SlotData[] slotDataList = new SlotData[0];
			internal readonly List<UMADnaHumanoid> dna = new List<UMADnaHumanoid> ();

			public void SetRace (RaceData race)
			{
				raceData = race;
			}

			/// <summary>Adds the DNA, replacing one of the same type.</summary>
			public void AddDna (UMADnaHumanoid umaDna)
			{
				dna.RemoveAll (d => d.GetType () == umaDna.GetType ());
				dna.Add (umaDna);
			}
		}
	}
}
