/*
 * Holds one character's appearance: overlay arrays and mesh slots for body, face, hair and beard,
 * plus float body-shape values. The parameterless constructor leaves every overlay and slot null
 * and sets each shape value to 0.5. The save-data constructor loads each overlay and slot from
 * Resources by its saved path and copies the shape values across. An empty path or a missing asset
 * yields null, so consumers must expect null for any part.
 */
using UnityEngine;
using Beldavik.Customization;
using Beldavik.Saving;
using UMA;

public class PlayerCustomization
{
    // Body
    public AvatarOverlay[] bodyType;

    // Face
    public AvatarOverlay[] faceType;
    public AvatarOverlay[] faceMarkings;
    public AvatarOverlay[] eyebrows;
    /// <summary>
    /// Slots hold mesh assets loaded by path. Overlay arrays built from save data have exactly one
    /// element or are null.
    /// </summary>
    public AvatarSlot beardSlot;
    public AvatarSlot beardStubbleSlot;
    public AvatarOverlay[] beardOverlay;
    public AvatarOverlay[] beardStubbleOverlay;
    public AvatarSlot hairSlot;
    public AvatarSlot hairStubbleSlot;
    public AvatarOverlay[] hairOverlay;
    public AvatarOverlay[] hairStubbleOverlay;

    // Atributes
    public float breastSize;
    public float upperWeight;
    public float lowerWeight;
    public float waist;
    public float noseSize;
    public float noseInclination;
    public float jawSize;
    public float mouthSize;
    public float height;

    // Constructor
    public PlayerCustomization()
    {
        // Body Type
        bodyType = null;

        // Face Types
        faceType = null;

        // Face Details
        faceMarkings = null;
        eyebrows = null;

        // Hair
        hairSlot = null;
        hairOverlay = null;

        // Hair Stubble
        hairStubbleSlot = null;
        hairStubbleOverlay = null;

        // Beard
        beardSlot = null;
        beardOverlay = null;

        // Beard Stubble
        beardStubbleSlot = null;
        beardStubbleOverlay = null;

        // Attributes
        breastSize = 0.5f;
        upperWeight = 0.5f;
        lowerWeight = 0.5f;
        waist = 0.5f;
        noseSize = 0.5f;
        noseInclination = 0.5f;
        jawSize = 0.5f;
        mouthSize = 0.5f;
        height = 0.5f;
    }

    public PlayerCustomization(CustomizationSaveData saveData)
    {
        // Body and face overlays are both tinted with the body tone. Face markings use the Texture
        // type with a white tint.
        bodyType = LoadAvatarOverlayData(saveData.bodyTextureResource, AvatarOverlay.OverlayType.Color, saveData.bodyTone);
        faceType = LoadAvatarOverlayData(saveData.faceTextureResource, AvatarOverlay.OverlayType.Color, saveData.bodyTone);
        faceMarkings = LoadAvatarOverlayData(saveData.faceMarkingsResource, AvatarOverlay.OverlayType.Texture, Color.white);
        eyebrows = LoadAvatarOverlayData(saveData.eyebrowTextureResource, AvatarOverlay.OverlayType.Color, saveData.eyebrowsColor);

        hairSlot = LoadAvatarSlotData(saveData.hairMeshResource);
        // Hair and hair stubble share the hair color, and beard and beard stubble share the beard
        // color.
        hairOverlay = LoadAvatarOverlayData(saveData.hairTextureResource, AvatarOverlay.OverlayType.Color, saveData.hairColor);

        hairStubbleSlot = LoadAvatarSlotData(saveData.hairStubbleMeshResource);
        hairStubbleOverlay = LoadAvatarOverlayData(saveData.hairStubbleTextureResource, AvatarOverlay.OverlayType.Color, saveData.hairColor);

        beardSlot = LoadAvatarSlotData(saveData.beardMeshResource);
        beardOverlay = LoadAvatarOverlayData(saveData.beardTextureResource, AvatarOverlay.OverlayType.Color, saveData.beardColor);

        beardStubbleSlot = LoadAvatarSlotData(saveData.beardStubbleMeshResource);
        beardStubbleOverlay = LoadAvatarOverlayData(saveData.beardStubbleTextureResource, AvatarOverlay.OverlayType.Color, saveData.beardColor);

        // The saved field names differ from the ones here, for example upperBodyWeight maps to
        // upperWeight and waistSize to waist.
        breastSize = saveData.breastSize;
        upperWeight = saveData.upperBodyWeight;
        lowerWeight = saveData.lowerBodyWeight;
        waist = saveData.waistSize;
        noseSize = saveData.noseSize;
        noseInclination = saveData.noseInclination;
        jawSize = saveData.jawSize;
        mouthSize = saveData.mouthSize;
        height = saveData.height;
    }

    private AvatarOverlay[] LoadAvatarOverlayData(string umaOverlayPath, AvatarOverlay.OverlayType overlayType, Color color)
    {
        // A null or empty path returns null without calling Resources.Load, and an asset that is
        // not found returns null too.
        if (string.IsNullOrEmpty(umaOverlayPath))
            return null;

        var overlayDataAsset = Resources.Load<OverlayDataAsset>(umaOverlayPath);
        if (overlayDataAsset == null)
            return null;

        // Wraps the loaded asset in a single-element array, giving it the requested overlay type
        // and tint.
        return new AvatarOverlay[] { new AvatarOverlay()
        {
            umaOverlay = overlayDataAsset,
            overlayType = overlayType,
            color = color
        } };
    }

    private AvatarSlot LoadAvatarSlotData(string umaSlotDataPath)
    {
        // An empty path returns null; otherwise the result of Resources.Load is returned, which is
        // null when nothing is found at that path.
        if (string.IsNullOrEmpty(umaSlotDataPath))
            return null;

        return Resources.Load<AvatarSlot>(umaSlotDataPath);
    }
}
