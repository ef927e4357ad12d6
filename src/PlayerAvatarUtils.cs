/*
 * Turns a player class into a visible character in two stages. The model and its UMA avatar
 * component are created once and cached on the class, while the race, DNA and slot list are
 * rebuilt on every call from the gender's template, the customization and the worn armor.
 * CreateSlotList decides which parts appear, RegisterSlotData turns each part into UMA slot data
 * with shared overlay lists, and InstantiateOverlays copies the overlays into those lists. The
 * class's model, avatar and customization fields are the state these methods share, and
 * GenerateAvatar is the only public entry.
 */
using System.Collections.Generic;
using Beldavik.Customization;
using UMA;
using UnityEngine;

/// <summary>
/// Builds the model of a player class from the prefab of its gender, and its UMA avatar from the
/// class's customization over the gender's template, dressed in the armor the class wears. Calling
/// it again rebuilds the avatar, as after a change of armor.
/// </summary>
public static class PlayerAvatarUtils
{
    /// <summary>
    /// Call it whenever the class's armor or customization changes: the model is kept and only the
    /// recipe is refilled.
    /// </summary>
    public static void GenerateAvatar(PlayerClass playerClass)
    {
        // The prefab is chosen only while no model exists, so a later gender change keeps the
        // first model but uses the new gender's template below.
        if (playerClass.model == null)
        {
            GameObject prefab = playerClass.Gender == PlayerGender.Female ? playerClass.FemalePrefab : playerClass.MalePrefab;
            playerClass.model = Object.Instantiate(prefab);
            playerClass.model.name = playerClass.Type.ToString();
            playerClass.controller = playerClass.model.GetComponent<PlayerMotionController>();
            playerClass.avatarProperties = playerClass.model.GetComponentInChildren<AvatarPrefabSettings>();
            // Weapon sockets and aim transforms are copied only when the model has
            // AvatarPrefabSettings in its hierarchy; otherwise the class keeps whatever it already
            // held.
            if (playerClass.avatarProperties != null)
            {
                playerClass.weaponSockets = playerClass.avatarProperties.weaponSockets;
                playerClass.aimTransforms = playerClass.avatarProperties.aimTransforms;
            }
        }

        if (playerClass.umaDynamicAvatar == null)
        {
            CreateDynamicAvatar(playerClass);
        }

        AvatarTemplate template = playerClass.Gender == PlayerGender.Female ? playerClass.FemaleTemplate : playerClass.MaleTemplate;
        // The recipe's slot array is replaced as a whole on each call, so parts from an earlier
        // armor set drop out before Show builds the avatar.
        UMAData.UMARecipe umaRecipe = playerClass.umaDynamicAvatar.umaData.umaRecipe;
        umaRecipe.SetRace(template.race);
        umaRecipe.AddDna(CreateDna(playerClass.customization));
        umaRecipe.slotDataList = CreateSlotList(playerClass, template).ToArray();
        playerClass.umaDynamicAvatar.Show();
    }

    private static void CreateDynamicAvatar(PlayerClass playerClass)
    {
        UMAGeneratorBase umaGenerator = AvatarGeneratorContext.GetInstance().UMAGenerator;
        // A UMADynamicAvatar already on the prefab is reused instead of a second one being added.
        UMADynamicAvatar avatar = playerClass.model.GetComponent<UMADynamicAvatar>();
        if (avatar == null)
        {
            avatar = playerClass.model.AddComponent<UMADynamicAvatar>();
        }
        // The generator is set on the avatar before Initialize and on its umaData after it, which
        // is where GenerateAvatar later reads the recipe.
        avatar.umaGenerator = umaGenerator;
        avatar.Initialize();
        avatar.umaData.umaGenerator = umaGenerator;
        // Without a class-specific controller, the avatar keeps the controller the component
        // already has.
        if (playerClass.DefaultAnimatorController != null)
        {
            avatar.animationController = playerClass.DefaultAnimatorController;
        }
        playerClass.umaDynamicAvatar = avatar;
    }

    private static UMADnaHumanoid CreateDna(PlayerCustomization customization)
    {
        // Copies nine body and face values one to one; customization.jawSize feeds the DNA's
        // jawsSize.
        UMADnaHumanoid dna = new UMADnaHumanoid();
        dna.breastSize = customization.breastSize;
        dna.upperWeight = customization.upperWeight;
        dna.lowerWeight = customization.lowerWeight;
        dna.waist = customization.waist;
        dna.noseSize = customization.noseSize;
        dna.noseInclination = customization.noseInclination;
        dna.jawsSize = customization.jawSize;
        dna.mouthSize = customization.mouthSize;
        dna.height = customization.height;
        return dna;
    }

    /// <summary>
    /// The same order and rules as the NPC builder (RuntimeAvatarGenerator): template parts where no
    /// armor is worn, the hair mesh left out under a helmet, underwear when torso or legs are bare.
    /// A part the customization leaves null keeps the template's own overlays.
    /// </summary>
    private static List<SlotData> CreateSlotList(PlayerClass playerClass, AvatarTemplate template)
    {
        PlayerCustomization customization = playerClass.customization;
        List<SlotData> slotDataList = new List<SlotData>();
        Dictionary<AvatarSlot, List<OverlayData>> overlayDataLookup = new Dictionary<AvatarSlot, List<OverlayData>>();

        List<OverlayData> skinOverlays = new List<OverlayData>();
        // The skin list is registered first, under template.skin, so every later slot that
        // inherits from the skin adds to this one list instead of starting its own.
        InstantiateOverlays(skinOverlays, customization.bodyType != null ? customization.bodyType : template.skin.overlays);
        overlayDataLookup.Add(template.skin, skinOverlays);

        AvatarSlot torso = LoadArmorSlot(playerClass.torso, playerClass.Gender);
        AvatarSlot hands = LoadArmorSlot(playerClass.gloves, playerClass.Gender);
        AvatarSlot legs = LoadArmorSlot(playerClass.trousers, playerClass.Gender);
        AvatarSlot feet = LoadArmorSlot(playerClass.boots, playerClass.Gender);
        AvatarSlot helmet = LoadArmorSlot(playerClass.helmet, playerClass.Gender);
        AvatarSlot shoulders = LoadArmorSlot(playerClass.shoulders, playerClass.Gender);

        // Passing null when armor is worn makes RegisterSlotData return at once, so the bare
        // template part is left out. For example, with torso armor but no trousers, template.legs
        // is built and template.torso is not.
        RegisterSlotData(torso == null ? template.torso : null, slotDataList, overlayDataLookup, null);
        RegisterSlotData(hands == null ? template.hands : null, slotDataList, overlayDataLookup, null);
        RegisterSlotData(legs == null ? template.legs : null, slotDataList, overlayDataLookup, null);
        RegisterSlotData(feet == null ? template.feet : null, slotDataList, overlayDataLookup, null);

        RegisterSlotData(torso, slotDataList, overlayDataLookup, null);
        RegisterSlotData(hands, slotDataList, overlayDataLookup, null);
        RegisterSlotData(legs, slotDataList, overlayDataLookup, null);
        RegisterSlotData(feet, slotDataList, overlayDataLookup, null);

        // Head, eyebrows, beard, hair and face markings take the customization's overlays in place
        // of the slot's own; a null customization field keeps the slot's overlays.
        RegisterSlotData(template.head, slotDataList, overlayDataLookup, customization.faceType);
        RegisterSlotData(template.eyes, slotDataList, overlayDataLookup, null);
        RegisterSlotData(template.innerMouth, slotDataList, overlayDataLookup, null);
        RegisterSlotData(template.eyebrows, slotDataList, overlayDataLookup, customization.eyebrows);

        RegisterSlotData(customization.beardStubbleSlot, slotDataList, overlayDataLookup, customization.beardStubbleOverlay);
        RegisterSlotData(customization.beardSlot, slotDataList, overlayDataLookup, customization.beardOverlay);

        // Under a helmet only the hair stubble is built.
        RegisterSlotData(customization.hairStubbleSlot, slotDataList, overlayDataLookup, customization.hairStubbleOverlay);
        if (helmet == null)
        {
            RegisterSlotData(customization.hairSlot, slotDataList, overlayDataLookup, customization.hairOverlay);
        }

        RegisterSlotData(template.faceMarking, slotDataList, overlayDataLookup, customization.faceMarkings);
        RegisterSlotData(helmet, slotDataList, overlayDataLookup, null);
        RegisterSlotData(shoulders, slotDataList, overlayDataLookup, null);

        // Wearing both a torso piece and trousers skips the underwear; wearing only the torso
        // piece adds it, because legs is null.
        if (torso == null || legs == null)
        {
            RegisterSlotData(template.underwear, slotDataList, overlayDataLookup, null);
        }
        return slotDataList;
    }

    /// <summary>
    /// The avatar part of the armor for the gender, or null when no armor is worn there.
    /// </summary>
    private static AvatarSlot LoadArmorSlot(EquipableItem item, PlayerGender gender)
    {
        if (item == null)
        {
            return null;
        }
        // A null or empty path for this gender counts as no armor there, so the template part
        // shows instead.
        string path = gender == PlayerGender.Female ? item.femaleAvatarSlotPath : item.maleAvatarSlotPath;
        return string.IsNullOrEmpty(path) ? null : Resources.Load<AvatarSlot>(path);
    }

    /// <summary>
    /// A slot with a mesh gets its own overlay list, or shares the one of the slot it inherits from;
    /// a slot without a mesh only adds overlays to a list already registered for its source.
    /// </summary>
    private static void RegisterSlotData(AvatarSlot avatarSlot, List<SlotData> slotDataList, Dictionary<AvatarSlot, List<OverlayData>> overlayDataLookup, AvatarOverlay[] overrideOverlays)
    {
        if (avatarSlot == null)
        {
            return;
        }

        // Override overlays replace only the slot's own overlays; overlays already in an inherited
        // list stay.
        AvatarOverlay[] overlayData = overrideOverlays != null ? overrideOverlays : avatarSlot.overlays;
        if (avatarSlot.umaSlotData != null)
        {
            List<OverlayData> overlays;
            // Example: a glove mesh that inherits from the skin, which CreateSlotList registered
            // first, shares the skin's list and appends its own overlays to it.
            if (avatarSlot.inheritOverlaysFrom != null && overlayDataLookup.ContainsKey(avatarSlot.inheritOverlaysFrom))
            {
                overlays = overlayDataLookup[avatarSlot.inheritOverlaysFrom];
            }
            else
            {
                overlays = new List<OverlayData>();
                // An unregistered source is filled with its own overlays and registered under
                // itself, so later slots inheriting from it share this list. A slot with no source
                // is registered under itself, and because Dictionary.Add throws on a repeated key,
                // such a slot can be built only once per call.
                if (avatarSlot.inheritOverlaysFrom != null)
                {
                    InstantiateOverlays(overlays, avatarSlot.inheritOverlaysFrom.overlays);
                    overlayDataLookup.Add(avatarSlot.inheritOverlaysFrom, overlays);
                }
                else
                {
                    overlayDataLookup.Add(avatarSlot, overlays);
                }
            }
            InstantiateOverlays(overlays, overlayData);

            SlotData slotData = new SlotData(avatarSlot.umaSlotData);
            slotData.SetOverlayList(overlays);
            slotDataList.Add(slotData);
        }
        else if (avatarSlot.inheritOverlaysFrom != null && overlayDataLookup.ContainsKey(avatarSlot.inheritOverlaysFrom))
        {
            // A part without a mesh only adds overlays to a list that is already built; when its
            // source was not registered, its overlays are not added anywhere.
            InstantiateOverlays(overlayDataLookup[avatarSlot.inheritOverlaysFrom], overlayData);
        }

        // Dependencies are built after the part itself, with their own overlays. This happens even
        // when the part has no mesh or registered nothing.
        foreach (AvatarSlot dependency in avatarSlot.dependencies)
        {
            RegisterSlotData(dependency, slotDataList, overlayDataLookup, null);
        }
    }

    /// <summary>
    /// Entries without a UMA overlay are skipped; only Color overlays are tinted.
    /// </summary>
    private static void InstantiateOverlays(List<OverlayData> overlayList, AvatarOverlay[] overlays)
    {
        // Overlays are only appended, so a shared list grows with each slot that adds to it.
        foreach (AvatarOverlay overlay in overlays)
        {
            if (overlay.umaOverlay == null)
            {
                continue;
            }

            OverlayData overlayData = new OverlayData(overlay.umaOverlay);
            // Overlays that are not Color overlays get white as a neutral tint.
            overlayData.colorData.color = overlay.overlayType == AvatarOverlay.OverlayType.Color ? overlay.color : Color.white;
            overlayList.Add(overlayData);
        }
    }
}
