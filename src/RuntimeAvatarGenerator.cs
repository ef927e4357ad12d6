/*
 * Builds a UMA character at runtime from a saved AvatarRecipe asset, using the UMA generator held
 * by the shared AvatarGeneratorContext. Start fetches the generator, hides any CharacterMarker box
 * and generates once. CreateDynamicAvatar spawns the avatar with the recipe's prefab, animator,
 * race and DNA, and GenerateCharacterRecipe then fills its slot list, reading every choice from
 * the recipe rather than from inspector fields.
 */
using Beldavik.Customization;
using UMA;
using UnityEngine;
using UnityEngine.Events;
using CrazyMinnow.SALSA.UMA;
using System.Collections.Generic;
using PowerTools;
using UnityEngine.Serialization;
public class RuntimeAvatarGenerator : MonoBehaviour
{
	public event UnityAction  CharacterCreated;
	
	public event UnityAction  CharacterUpdated;
	
	/// <summary>
	/// Recipe asset that supplies every customization; this component reads it and never writes to
	/// it.
	/// </summary>
	[SerializeField]private AvatarRecipe m_recipe;
	
	[SerializeField]private CM_UmaSync m_salsaUmaSync;
	
	UMAGeneratorBase m_umaGenerator;
	
	UMADynamicAvatar m_umaDynamicAvatar;
	
	void Start ()
	{
		// The generator comes from the shared context in Start, so it is unset until Start runs.
		AvatarGeneratorContext context = AvatarGeneratorContext.GetInstance ();
		m_umaGenerator = context.UMAGenerator;
		
		CharacterMarker marker = GetComponent<CharacterMarker> ();
		if (marker != null)
		{
			// The marker's box gizmo is turned off once a real avatar is built; its arrow still
			// draws.
			marker.DrawGizmo = false;
		}
		
		GenerateAvatar ();
	}
	
	void GenerateAvatar ()
	{
		if (m_umaDynamicAvatar == null)
		{
			CreateDynamicAvatar (m_umaGenerator);
		}
		GenerateCharacterRecipe (m_umaDynamicAvatar.umaData.umaRecipe);
		m_umaDynamicAvatar.Show ();
	}
	
	void CreateDynamicAvatar (UMAGeneratorBase umaGenerator)
	{
		GameObject avatarObject = null;
		if (m_recipe.prefab != null)
		{
			avatarObject = Instantiate<GameObject> (m_recipe.prefab);
		}
		else
		{
			avatarObject = new GameObject ("avatar");
		}
		avatarObject.name = "avatar";
		// Parenting keeps local values, so the avatar sits at this object's origin with the
		// prefab's local offsets.
		avatarObject.transform.SetParent (transform, false);
		
		m_umaDynamicAvatar = avatarObject.AddComponent<UMADynamicAvatar> ();
		m_umaDynamicAvatar.umaGenerator = umaGenerator;
		m_umaDynamicAvatar.Initialize ();
		
		if (m_recipe.animatorController != null)
		{
			m_umaDynamicAvatar.animationController = m_recipe.animatorController;
		}
		
		UMAData umaData = m_umaDynamicAvatar.umaData;
		umaData.umaGenerator = umaGenerator;
		umaData.OnCharacterCreated += (UMAData obj) =>
		{
			if (CharacterCreated != null)
			{
				CharacterCreated ();
			}
		};
		umaData.OnCharacterUpdated += (UMAData obj) =>
		{
			if (CharacterUpdated != null)
			{
				CharacterUpdated ();
			}
		};
		
		if (m_salsaUmaSync != null)
		{
			m_salsaUmaSync.umaDynamicAvatar = m_umaDynamicAvatar;
			// The sync component is pointed at the new avatar and notified when UMA reports the
			// character created.
			umaData.OnCharacterCreated += (UMAData obj) =>
			{
				m_salsaUmaSync.CharacterCreated ();
			};
		}
		
		// DNA goes into a fresh object, so later changes to the avatar's DNA do not reach the
		// recipe asset.
		UMADnaHumanoid humanoidDna = new UMADnaHumanoid ();
		for (int i = 0; i < m_recipe.humanoidDNA.Count; i++)
		{
			humanoidDna.SetValue (i, m_recipe.humanoidDNA.GetValue (i));
		}
		
		UMAData.UMARecipe umaRecipe = umaData.umaRecipe;
		umaRecipe.SetRace (m_recipe.avatarTemplate.race);
		umaRecipe.AddDna (humanoidDna);
	}
	
	/// <summary>
	/// Template slots fill in only where the recipe leaves a body part null, and a body type with
	/// an overlay replaces the template skin's overlays in the list registered under the skin. With
	/// a helmet the hair slot is dropped but its stubble kept, and underwear appears when torso or
	/// legs is missing.
	/// </summary>
	void GenerateCharacterRecipe (UMAData.UMARecipe umaRecipe)
	{
		List<SlotData> slotDataList = new List<SlotData> ();
		Dictionary<AvatarSlot, List<OverlayData>> overlayDataLookup = new Dictionary<AvatarSlot, List<OverlayData>> ();
		AvatarTemplate template = m_recipe.avatarTemplate;
		
		List<OverlayData> skinOverlays = new List<OverlayData> ();
		if (m_recipe.bodyType.umaOverlay != null)
		{
			InstantiateOverlays (skinOverlays, m_recipe.bodyType);
		}
		else
		{
			InstantiateOverlays (skinOverlays, template.skin.overlays);
		}
		overlayDataLookup.Add (template.skin, skinOverlays);
		
		if (m_recipe.torso == null)
		{
			RegisterSlotData (template.torso, slotDataList, overlayDataLookup);
		}
		if (m_recipe.hands == null)
		{
			RegisterSlotData (template.hands, slotDataList, overlayDataLookup);
		}
		if (m_recipe.legs == null)
		{
			RegisterSlotData (template.legs, slotDataList, overlayDataLookup);
		}
		if (m_recipe.feet == null)
		{
			RegisterSlotData (template.feet, slotDataList, overlayDataLookup);
		}
		
		RegisterSlotData (m_recipe.torso, slotDataList, overlayDataLookup);
		RegisterSlotData (m_recipe.hands, slotDataList, overlayDataLookup);
		RegisterSlotData (m_recipe.legs, slotDataList, overlayDataLookup);
		RegisterSlotData (m_recipe.feet, slotDataList, overlayDataLookup);
		
		RegisterSlotData (template.head, slotDataList, overlayDataLookup, m_recipe.faceType);
		RegisterSlotData (template.eyes, slotDataList, overlayDataLookup);
		RegisterSlotData (template.innerMouth, slotDataList, overlayDataLookup);
		RegisterSlotData (template.eyebrows, slotDataList, overlayDataLookup, m_recipe.eyebrows);
		
		RegisterSlotData (m_recipe.beard.stubbleSlot, slotDataList, overlayDataLookup, m_recipe.beard.stubbleOverlay);
		RegisterSlotData (m_recipe.beard.hairSlot, slotDataList, overlayDataLookup, m_recipe.beard.hairOverlay);
		
		if (m_recipe.helmet == null)
		{
			RegisterSlotData (m_recipe.hair.stubbleSlot, slotDataList, overlayDataLookup, m_recipe.hair.stubbleOverlay);
			RegisterSlotData (m_recipe.hair.hairSlot, slotDataList, overlayDataLookup, m_recipe.hair.hairOverlay);
		}
		else
		{
			RegisterSlotData (m_recipe.hair.stubbleSlot, slotDataList, overlayDataLookup, m_recipe.hair.stubbleOverlay);
		}
		
		RegisterSlotData (template.faceMarking, slotDataList, overlayDataLookup, m_recipe.faceMarkings);
		RegisterSlotData (m_recipe.helmet, slotDataList, overlayDataLookup);
		RegisterSlotData (m_recipe.shoulders, slotDataList, overlayDataLookup);
		
		if (m_recipe.torso == null || m_recipe.legs == null)
		{
			RegisterSlotData (template.underwear, slotDataList, overlayDataLookup);
		}
		
		// Recipes may hold a null accessories array, which is treated as no accessories.
		if (m_recipe.accessories != null)
		{
			foreach (AvatarSlot accessory in m_recipe.accessories)
			{
				RegisterSlotData (accessory, slotDataList, overlayDataLookup);
			}
		}
		
		umaRecipe.slotDataList = slotDataList.ToArray ();
	}
	
	/// <summary>
	/// Registers one slot, then its dependencies. Overlay lists are shared through the lookup: a
	/// slot naming inheritOverlaysFrom reuses the list registered for that source or seeds one from
	/// its overlays, and overlays appended to a shared list show on every slot using it. A slot
	/// without UMA slot data only adds overlays to an already-registered inherited list and adds no
	/// SlotData.
	/// </summary>
	void RegisterSlotData (AvatarSlot avatarSlotData, List<SlotData> umaSlotDataList, Dictionary<AvatarSlot, List<OverlayData>> umaOverlayDataLookup, AvatarOverlay overrideOverlayData = null)
	{
		if (avatarSlotData == null)
		{
			return;
		}
		
		if (avatarSlotData.umaSlotData != null)
		{
			SlotData slotData = new SlotData (avatarSlotData.umaSlotData);
			List<OverlayData> overlays = null;
			if (avatarSlotData.inheritOverlaysFrom != null && umaOverlayDataLookup.ContainsKey (avatarSlotData.inheritOverlaysFrom))
			{
				overlays = umaOverlayDataLookup[avatarSlotData.inheritOverlaysFrom];
			}
			else
			{
				overlays = new List<OverlayData> ();
				if (avatarSlotData.inheritOverlaysFrom != null)
				{
					InstantiateOverlays (overlays, avatarSlotData.inheritOverlaysFrom.overlays);
					umaOverlayDataLookup.Add (avatarSlotData.inheritOverlaysFrom, overlays);
				}
				else
				{
					umaOverlayDataLookup.Add (avatarSlotData, overlays);
				}
			}
			
			if (overrideOverlayData != null)
			{
				InstantiateOverlays (overlays, overrideOverlayData);
			}
			else
			{
				InstantiateOverlays (overlays, avatarSlotData.overlays);
			}
			
			slotData.SetOverlayList (overlays);
			umaSlotDataList.Add (slotData);
		}
		else
		{
			if (avatarSlotData.inheritOverlaysFrom != null && umaOverlayDataLookup.ContainsKey (avatarSlotData.inheritOverlaysFrom))
			{
				List<OverlayData> overlays = umaOverlayDataLookup[avatarSlotData.inheritOverlaysFrom];
				if (overrideOverlayData != null)
				{
					InstantiateOverlays (overlays, overrideOverlayData);
				}
				else
				{
					InstantiateOverlays (overlays, avatarSlotData.overlays);
				}
			}
		}
		
		foreach (AvatarSlot dependency in avatarSlotData.dependencies)
		{
			RegisterSlotData (dependency, umaSlotDataList, umaOverlayDataLookup);
		}
	}
	
	/// <summary>
	/// Creates one OverlayData per overlay with a UMA overlay and skips the rest; Color overlays
	/// keep their color and other types are set to white.
	/// </summary>
	void InstantiateOverlays (List<OverlayData> overlayList, params AvatarOverlay[] overlayData)
	{
		foreach (AvatarOverlay overlay in overlayData)
		{
			if (overlay.umaOverlay == null)
			{
				continue;
			}
			
			OverlayData umaOverlayData = new OverlayData (overlay.umaOverlay);
			if (overlay.overlayType == AvatarOverlay.OverlayType.Color)
			{
				umaOverlayData.colorData.color = overlay.color;
			}
			else
			{
				umaOverlayData.colorData.color = Color.white;
			}
			overlayList.Add (umaOverlayData);
		}
	}
}
