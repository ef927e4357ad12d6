/*
 * Builds an editable UMA character under this object from its inspector fields: a template
 * supplies race and default body parts, and the slot, overlay and hair fields pick what is worn.
 * GenerateAvatar creates the UMADynamicAvatar on first use, fills its recipe's slot list and shows
 * it, while GenerateNewAvatar destroys the avatar so everything is rebuilt. GenerateRecipe
 * snapshots the fields and live humanoid DNA into an AvatarRecipe asset, and LoadRecipe does the
 * reverse and then regenerates. UMA creation and update events are re-raised as this component's
 * own events.
 */
using Beldavik.Customization;
using UMA;
using UMA.Examples;
using UnityEngine;
using UnityEngine.Events;
using PowerTools;
using CrazyMinnow.SALSA.UMA;
using System.Collections.Generic;
using UnityEngine.Serialization;
public class EditorAvatarGenerator : MonoBehaviour
{
	public event UnityAction  CharacterCreated;
	
	public event UnityAction  CharacterUpdated;
	
	public UMADynamicAvatar Avatar
	{
		get
		{
			return m_umaDynamicAvatar;
		}
	}
	
	[Header("Setup")]
	public GameObject prefab;
	public RuntimeAnimatorController animatorController;
	
	/// <summary>
	/// Template supplying race, skin and the default slots used wherever a customization field is
	/// null.
	/// </summary>
	[SerializeField, FormerlySerializedAs("baseAvatarConfig")]private AvatarTemplate m_avatarTemplate;
	[SerializeField, FormerlySerializedAs("umaGenerator")]private UMAGeneratorBase m_umaGenerator;
	[SerializeField, FormerlySerializedAs("salsaUmaSync")]private CM_UmaSync m_salsaUmaSync;
	
	[SerializeField]private string[] m_textureNameList;
	public string[] TextureNameList
	{
		get
		{
			return m_textureNameList;
		}
	}
	
	[Header("Customization")]
	public AvatarSlot torso;
	
	public AvatarSlot hands;
	
	public AvatarSlot feet;
	
	public AvatarSlot legs;
	
	public AvatarSlot helmet;
	
	public AvatarSlot shoulders;
	
	public AvatarOverlay bodyType;
	
	public AvatarOverlay faceType;
	
	public AvatarOverlay eyebrows;
	
	public AvatarOverlay faceMarkings;
	
	public AvatarHair hair;
	
	public AvatarHair beard;
	
	public AvatarSlot[] accessories;
	
	UMADynamicAvatar m_umaDynamicAvatar;
	
	/// <summary>
	/// Humanoid DNA created once and added to each new avatar's recipe, so its values outlive
	/// GenerateNewAvatar.
	/// </summary>
	UMADnaHumanoid m_umaDNA;
	
	void Start ()
	{
		GenerateAvatar ();
	}
	
	public void GenerateNewAvatar ()
	{
		if (m_umaDynamicAvatar != null)
		{
			// Destroying the old avatar and clearing the reference makes GenerateAvatar create a
			// fresh one instead of reusing it.
			DestroyImmediate (m_umaDynamicAvatar.gameObject);
			m_umaDynamicAvatar = null;
		}
		GenerateAvatar ();
	}
	
	public void GenerateAvatar ()
	{
		if (m_umaDynamicAvatar == null)
		{
			CreateDynamicAvatar (m_umaGenerator);
		}
		GenerateCharacterRecipe (m_umaDynamicAvatar.umaData.umaRecipe);
		m_umaDynamicAvatar.Show ();
	}
	
	public AvatarRecipe GenerateRecipe ()
	{
		AvatarRecipe recipe = ScriptableObject.CreateInstance<AvatarRecipe> ();
		recipe.prefab = prefab;
		recipe.animatorController = animatorController;
		recipe.avatarTemplate = m_avatarTemplate;
		recipe.torso = torso;
		recipe.legs = legs;
		recipe.hands = hands;
		recipe.feet = feet;
		recipe.helmet = helmet;
		recipe.shoulders = shoulders;
		recipe.bodyType = AvatarOverlay.Copy (bodyType);
		recipe.faceType = AvatarOverlay.Copy (faceType);
		recipe.eyebrows = AvatarOverlay.Copy (eyebrows);
		recipe.faceMarkings = AvatarOverlay.Copy (faceMarkings);
		recipe.hair = AvatarHair.Copy (hair);
		recipe.beard = AvatarHair.Copy (beard);
		
		// Accessories get a new array, so resizing this component's array later leaves the
		// recipe's array alone; the slot elements themselves are shared.
		recipe.accessories = new AvatarSlot[accessories.Length];
		for (int i = 0; i < accessories.Length; i++)
		{
			recipe.accessories[i] = accessories[i];
		}
		
		// DNA is copied value by value from the live avatar, so an avatar must already exist, as
		// it does after Start.
		recipe.humanoidDNA = new UMADnaHumanoid ();
		UMADnaHumanoid currentDna = m_umaDynamicAvatar.umaData.GetDna<UMADnaHumanoid> ();
		for (int i = 0; i < currentDna.Count; i++)
		{
			recipe.humanoidDNA.SetValue (i, currentDna.GetValue (i));
		}
		return recipe;
	}
	
	public void LoadRecipe (AvatarRecipe recipe)
	{
		prefab = recipe.prefab;
		animatorController = recipe.animatorController;
		m_avatarTemplate = recipe.avatarTemplate;
		torso = recipe.torso;
		legs = recipe.legs;
		hands = recipe.hands;
		feet = recipe.feet;
		helmet = recipe.helmet;
		shoulders = recipe.shoulders;
		AvatarOverlay.Copy (recipe.bodyType, bodyType);
		AvatarOverlay.Copy (recipe.faceType, faceType);
		AvatarOverlay.Copy (recipe.eyebrows, eyebrows);
		AvatarOverlay.Copy (recipe.faceMarkings, faceMarkings);
		AvatarHair.Copy (recipe.hair, hair);
		AvatarHair.Copy (recipe.beard, beard);
		
		// A recipe without accessories leaves an empty array, so later generation loops see zero
		// items instead of null.
		if (recipe.accessories != null)
		{
			accessories = new AvatarSlot[recipe.accessories.Length];
			for (int i = 0; i < accessories.Length; i++)
			{
				accessories[i] = recipe.accessories[i];
			}
		}
		else
		{
			accessories = new AvatarSlot[0];
		}
		
		// DNA values are written into the current avatar before it is rebuilt, so the avatar must
		// already exist here.
		UMADnaHumanoid currentDna = m_umaDynamicAvatar.umaData.GetDna<UMADnaHumanoid> ();
		for (int i = 0; i < recipe.humanoidDNA.Count; i++)
		{
			currentDna.SetValue (i, recipe.humanoidDNA.GetValue (i));
		}
		
		m_umaDynamicAvatar.umaData.umaRecipe.SetRace (m_avatarTemplate.race);
		// A full rebuild lets the prefab, animator and race taken from the recipe take effect in
		// CreateDynamicAvatar.
		GenerateNewAvatar ();
	}
	
	void CreateDynamicAvatar (UMAGeneratorBase umaGenerator)
	{
		GameObject avatarObject = null;
		if (prefab != null)
		{
			avatarObject = Instantiate<GameObject> (prefab);
		}
		else
		{
			avatarObject = new GameObject ("avatar");
		}
		avatarObject.name = "avatar";
		avatarObject.transform.SetParent (transform, false);
		
		if (m_umaDNA == null)
		{
			m_umaDNA = new UMADnaHumanoid ();
		}
		
		m_umaDynamicAvatar = avatarObject.AddComponent<UMADynamicAvatar> ();
		m_umaDynamicAvatar.umaGenerator = umaGenerator;
		m_umaDynamicAvatar.Initialize ();
		
		if (animatorController != null)
		{
			m_umaDynamicAvatar.animationController = animatorController;
		}
		
		UMAData umaData = m_umaDynamicAvatar.umaData;
		umaData.umaGenerator = umaGenerator;
		// Handlers are added to each new avatar's UMAData and forward creation and update as
		// parameterless events; the null checks let them fire when nothing is subscribed.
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
		
		// The sync component is pointed at the new avatar and is notified when UMA reports the
		// character created.
		if (m_salsaUmaSync != null)
		{
			m_salsaUmaSync.umaDynamicAvatar = m_umaDynamicAvatar;
			umaData.OnCharacterCreated += (UMAData obj) =>
			{
				m_salsaUmaSync.CharacterCreated ();
			};
		}
		
		UMAData.UMARecipe umaRecipe = umaData.umaRecipe;
		umaRecipe.SetRace (m_avatarTemplate.race);
		umaRecipe.AddDna (m_umaDNA);
	}
	
	/// <summary>
	/// Builds the recipe's slot list in a fixed order: template body parts only where no custom
	/// part is set, then custom parts, head parts, beard, hair, face marking, helmet, shoulders,
	/// underwear and accessories. overlayDataLookup maps a slot to the overlay list that slots
	/// naming it in inheritOverlaysFrom reuse.
	/// </summary>
	void GenerateCharacterRecipe (UMAData.UMARecipe umaRecipe)
	{
		List<SlotData> slotDataList = new List<SlotData> ();
		Dictionary<AvatarSlot, List<OverlayData>> overlayDataLookup = new Dictionary<AvatarSlot, List<OverlayData>> ();
		
		List<OverlayData> skinOverlays = new List<OverlayData> ();
		// A body type with an overlay replaces the template skin's overlays; either way the list
		// is registered under the template skin, so slots inheriting from skin share it.
		if (bodyType.umaOverlay != null)
		{
			InstantiateOverlays (skinOverlays, bodyType);
		}
		else
		{
			InstantiateOverlays (skinOverlays, m_avatarTemplate.skin.overlays);
		}
		overlayDataLookup.Add (m_avatarTemplate.skin, skinOverlays);
		
		if (torso == null)
		{
			RegisterSlotData (m_avatarTemplate.torso, slotDataList, overlayDataLookup);
		}
		if (hands == null)
		{
			RegisterSlotData (m_avatarTemplate.hands, slotDataList, overlayDataLookup);
		}
		if (legs == null)
		{
			RegisterSlotData (m_avatarTemplate.legs, slotDataList, overlayDataLookup);
		}
		if (feet == null)
		{
			RegisterSlotData (m_avatarTemplate.feet, slotDataList, overlayDataLookup);
		}
		
		RegisterSlotData (torso, slotDataList, overlayDataLookup);
		RegisterSlotData (hands, slotDataList, overlayDataLookup);
		RegisterSlotData (legs, slotDataList, overlayDataLookup);
		RegisterSlotData (feet, slotDataList, overlayDataLookup);
		
		// The face type, eyebrow, beard and hair overlays are passed as overrides, so they replace
		// each slot's own overlays.
		RegisterSlotData (m_avatarTemplate.head, slotDataList, overlayDataLookup, faceType);
		RegisterSlotData (m_avatarTemplate.eyes, slotDataList, overlayDataLookup);
		RegisterSlotData (m_avatarTemplate.innerMouth, slotDataList, overlayDataLookup);
		RegisterSlotData (m_avatarTemplate.eyebrows, slotDataList, overlayDataLookup, eyebrows);
		
		RegisterSlotData (beard.stubbleSlot, slotDataList, overlayDataLookup, beard.stubbleOverlay);
		RegisterSlotData (beard.hairSlot, slotDataList, overlayDataLookup, beard.hairOverlay);
		
		// With a helmet only the hair stubble is kept and the hair slot is left out.
		if (helmet == null)
		{
			RegisterSlotData (hair.stubbleSlot, slotDataList, overlayDataLookup, hair.stubbleOverlay);
			RegisterSlotData (hair.hairSlot, slotDataList, overlayDataLookup, hair.hairOverlay);
		}
		else
		{
			RegisterSlotData (hair.stubbleSlot, slotDataList, overlayDataLookup, hair.stubbleOverlay);
		}
		
		RegisterSlotData (m_avatarTemplate.faceMarking, slotDataList, overlayDataLookup, faceMarkings);
		RegisterSlotData (helmet, slotDataList, overlayDataLookup);
		RegisterSlotData (shoulders, slotDataList, overlayDataLookup);
		
		// Underwear is added when either torso or legs falls back to the template.
		if (torso == null || legs == null)
		{
			RegisterSlotData (m_avatarTemplate.underwear, slotDataList, overlayDataLookup);
		}
		
		foreach (AvatarSlot accessory in accessories)
		{
			RegisterSlotData (accessory, slotDataList, overlayDataLookup);
		}
		
		umaRecipe.slotDataList = slotDataList.ToArray ();
	}
	
	/// <summary>
	/// Adds one slot and its dependencies. A slot with UMA slot data gets a new SlotData whose
	/// overlay list is the list already registered for its inheritOverlaysFrom source, a new list
	/// seeded from that source's overlays, or a new list of its own; the override or the slot's own
	/// overlays are then appended. Because the lists are shared by reference, appended overlays
	/// appear on every slot using that list. A slot without UMA data only appends overlays to an
	/// already-registered inherited list and adds no SlotData.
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
		
		// Dependencies are registered without an override under the same rules; null entries
		// return at the top check.
		foreach (AvatarSlot dependency in avatarSlotData.dependencies)
		{
			RegisterSlotData (dependency, umaSlotDataList, umaOverlayDataLookup);
		}
	}
	
	/// <summary>
	/// Appends one OverlayData per overlay that has a UMA overlay; Color overlays take their color
	/// and every other type gets white.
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
