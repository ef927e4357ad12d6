/*
 * Builds avatars with EditorAvatarGenerator from the HumanMale template and the Villager recipe,
 * and round-trips a recipe through GenerateRecipe and LoadRecipe. It also checks two UMA helpers:
 * the jaw pose hold and the eyelash colour event. The static helpers here are shared with
 * AvatarRuntimeTests: Set fills private serialized fields by reflection, SlotNames reads the built
 * slot order, and OverlayNames lists one slot's overlays in index order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Beldavik.Customization;
using UMA;
using UMA.Assets;
using UnityEngine;
using Xunit;

/// <summary>
/// Avatars built from the template and recipe in Resources/Avatars, through the UMA stand-in.
/// </summary>
public class AvatarTests : EngineTest
{
    /// <summary>
    /// Villager slot order as built: the template's MaleHands and MaleLegs come first, then the
    /// recipe's pieces, with IronHelmet present and no ShortHair.
    /// </summary>
    internal static readonly string[] VillagerSlots =
    {
        "MaleHands", "MaleLegs", "LeatherTunic", "LeatherBoots", "MaleHead", "MaleEyes", "MaleInnerMouth", "Beard", "IronHelmet", "Satchel"
    };

    /// <summary>Sets a serialized private field, as a scene file would.</summary>
    internal static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Keeps slotDataList order, so array comparisons check order as well as membership.
    /// </summary>
    internal static string[] SlotNames(UMADynamicAvatar avatar) =>
        avatar.umaData.umaRecipe.slotDataList.Select(s => s.asset.name).ToArray();

    /// <summary>
    /// First throws if no slot has that name. The loop reads overlays by rising index until
    /// GetOverlay returns null, so the list stops at the first empty index.
    /// </summary>
    internal static string[] OverlayNames(UMADynamicAvatar avatar, string slot)
    {
        SlotData slotData = avatar.umaData.umaRecipe.slotDataList.First(s => s.asset.name == slot);
        var names = new List<string>();
        for (int i = 0; slotData.GetOverlay(i) != null; i++) names.Add(slotData.GetOverlay(i).asset.name);
        return names.ToArray();
    }

    [Fact]
    public void EditorGeneratorBuildsMakesARecipeAndLoadsItBack()
    {
        // The UMA generator and the template go in by reflection, as a scene file would fill them.
        var umaGenerator = new GameObject("uma").AddComponent<UMAGeneratorBase>();
        var editor = new GameObject("editor").AddComponent<EditorAvatarGenerator>();
        Set(editor, "m_umaGenerator", umaGenerator);
        Set(editor, "m_avatarTemplate", Resources.Load<AvatarTemplate>("Avatars/Templates/HumanMale"));
        // The inspector leaves these as empty objects, never null.
        editor.bodyType = new AvatarOverlay();
        editor.faceType = new AvatarOverlay();
        editor.eyebrows = new AvatarOverlay();
        editor.faceMarkings = new AvatarOverlay();
        editor.hair = new AvatarHair();
        editor.beard = new AvatarHair();
        // An empty array rather than null, as the inspector leaves it.
        editor.accessories = new AvatarSlot[0];
        int created = 0;
        editor.CharacterCreated += () => created++;
        // After two frames the editor has built the bare template: seven slots, and
        // CharacterCreated once.
        Frames(2);
        Assert.Equal(new[] { "MaleTorso", "MaleHands", "MaleLegs", "MaleFeet", "MaleHead", "MaleEyes", "MaleInnerMouth" }, SlotNames(editor.Avatar));
        Assert.Equal(1, created);

        var villager = Resources.Load<AvatarRecipe>("Avatars/Recipes/Villager");
        // LoadRecipe rebuilds in one frame. The single UMADynamicAvatar child shows the avatar is
        // replaced or reused rather than joined by a second one, and CharacterCreated fires again.
        editor.LoadRecipe(villager);
        Frames(1);
        Assert.Equal(VillagerSlots, SlotNames(editor.Avatar));
        Assert.Single(editor.GetComponentsInChildren<UMADynamicAvatar>());
        Assert.Equal(2, created);

        // Equipment slots come back by reference and accessories by equality. The hair overlay is
        // a new AvatarOverlay pointing at the same UMA overlay asset with an equal colour. The DNA
        // values come from the built avatar.
        AvatarRecipe saved = editor.GenerateRecipe();
        Assert.Same(villager.torso, saved.torso);
        Assert.Same(villager.helmet, saved.helmet);
        Assert.Equal(villager.accessories, saved.accessories);
        Assert.NotSame(villager.hair.hairOverlay, saved.hair.hairOverlay);
        Assert.Same(villager.hair.hairOverlay.umaOverlay, saved.hair.hairOverlay.umaOverlay);
        Assert.Equal(villager.hair.hairOverlay.color, saved.hair.hairOverlay.color);
        Assert.Equal(0.7f, saved.humanoidDNA.height);
        Assert.Equal(0.6f, saved.humanoidDNA.jawsSize);

        // Changes the editor's fields and the live DNA after saving. Loading the saved recipe
        // brings back the helmet, the accessories and the 0.7 height, so the saved recipe holds
        // its own values.
        editor.helmet = null;
        editor.accessories = new AvatarSlot[0];
        editor.Avatar.umaData.GetDna<UMADnaHumanoid>().height = 0.2f;
        editor.LoadRecipe(saved);
        Frames(1);
        Assert.Equal(VillagerSlots, SlotNames(editor.Avatar));
        Assert.Equal(0.7f, editor.Avatar.umaData.GetDna<UMADnaHumanoid>().height);
    }

    [Fact]
    public void JawOverrideHoldsTheJawPoseAfterAnimation()
    {
        var jaw = new GameObject("jaw").transform;
        var fix = new GameObject("head").AddComponent<UMAJawOverrideFix>();
        fix.jawBone = jaw;
        fix.localPosition = new Vector3(0f, -0.02f, 0.01f);
        fix.eulerAngles = new Vector3(0f, 0f, 95f);
        Frames(1);
        // The animator moves the jaw during the frame; LateUpdate puts it back.
        jaw.localPosition = Vector3.zero;
        jaw.localRotation = Quaternion.Euler(30f, 0f, 0f);
        Frames(1);
        Assert.Equal(fix.localPosition, jaw.localPosition);
        // Unity's Quaternion == compares within a tolerance, so small drift from the Euler
        // conversion still passes.
        Assert.True(Quaternion.Euler(fix.eulerAngles) == jaw.localRotation);
    }

    [Fact]
    public void EyelashEventTakesTheMaterialColourFromTheFirstOverlay()
    {
        var eyelash = new GameObject("eyelash").AddComponent<FemaleEyelash_EventScript>();
        // Two overlays with different colours show that the event takes index 0, not the last
        // overlay or a mix.
        var first = new OverlayData(ScriptableObject.CreateInstance<OverlayDataAsset>());
        first.colorData.color = new Color(0.2f, 0.1f, 0.05f);
        var second = new OverlayData(ScriptableObject.CreateInstance<OverlayDataAsset>());
        second.colorData.color = Color.white;
        var slot = new SlotData(ScriptableObject.CreateInstance<SlotDataAsset>());
        slot.SetOverlayList(new List<OverlayData> { first, second });
        var material = new Material(Shader.Find("UMA/Eyelash"));
        // A null first argument and an empty rect; only the slot and the material matter to this
        // event here.
        eyelash.SlotAtlasEvent(null, slot, material, new Rect());
        Assert.Equal(first.colorData.color, material.color);

        // Without an overlay the material keeps its colour.
        material.color = Color.black;
        // A slot with no overlays: the event leaves the material's colour alone.
        eyelash.SlotAtlasEvent(null, new SlotData(ScriptableObject.CreateInstance<SlotDataAsset>()), material, new Rect());
        Assert.Equal(Color.black, material.color);
    }
}
