/*
 * Checks runtime avatar building in two settings: an NPC whose RuntimeAvatarGenerator builds from
 * a recipe asset, and the player's class avatars built from saved customizations after a scene
 * load. Each NPC test goes through CreateNpc, which wires the components by reflection before
 * Start runs. It then waits a couple of frames and reads the slot and overlay lists back through
 * the AvatarTests helpers. The player test writes to the shared save session and clears it in a
 * finally block, so later tests start without a Mage customization.
 */
using Beldavik.Customization;
using Beldavik.Saving;
using UMA;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// An NPC's avatar built at Start by RuntimeAvatarGenerator from the villager recipe, and the
/// player's avatars built from the session's customizations.
/// </summary>
public class AvatarRuntimeTests : EngineTest
{
    /// <summary>
    /// The expected eyebrow tint in the Villager recipe and the saved body tone in the
    /// customization test; both are compared exactly, component for component.
    /// </summary>
    static readonly Color Brown = new Color(0.35f, 0.22f, 0.12f);

    /// <summary>
    /// AddComponent runs Awake at once but Start only on a later frame, so the private fields
    /// filled here by reflection are in place before the generator first builds. The context object
    /// gets its m_umaGenerator the same way. The marker is returned so its gizmo flag can be read
    /// after the build.
    /// </summary>
    static (RuntimeAvatarGenerator generator, CharacterMarker marker) CreateNpc(AvatarRecipe recipe)
    {
        var context = new GameObject("context").AddComponent<AvatarGeneratorContext>();
        AvatarTests.Set(context, "m_umaGenerator", context.gameObject.AddComponent<UMAGeneratorBase>());
        var npc = new GameObject("npc");
        var marker = npc.AddComponent<CharacterMarker>();
        var generator = npc.AddComponent<RuntimeAvatarGenerator>();
        AvatarTests.Set(generator, "m_recipe", recipe);
        return (generator, marker);
    }

    [Fact]
    public void RuntimeGeneratorBuildsTheNpcAvatarFromItsRecipe()
    {
        // The shared asset itself, not a copy; this test only reads it, and the DNA check below
        // shows the build leaves it untouched.
        var recipe = Resources.Load<AvatarRecipe>("Avatars/Recipes/Villager");
        var (generator, marker) = CreateNpc(recipe);
        int created = 0;
        generator.CharacterCreated += () => created++;
        // After two frames the generator has made its child named "avatar" and finished, as the
        // created count and the dirty flag below show.
        Frames(2);

        UMADynamicAvatar avatar = generator.transform.Find("avatar").GetComponent<UMADynamicAvatar>();
        // Template hands and legs fill the gaps; under the helmet the hair mesh is left out.
        Assert.Equal(AvatarTests.VillagerSlots, AvatarTests.SlotNames(avatar));
        // The eyebrows and the hair stubble have no mesh of their own and go on the head.
        Assert.Equal(new[] { "MaleHead", "Eyebrow01", "HairStubble" }, AvatarTests.OverlayNames(avatar, "MaleHead"));
        // Index 4 is MaleHead in VillagerSlots order, and overlay 1 on it is Eyebrow01, so the
        // eyebrows carry the brown tint.
        Assert.Equal(Brown, avatar.umaData.umaRecipe.slotDataList[4].GetOverlay(1).colorData.color);
        // Legs are missing, so the underwear goes on the skin; a Texture overlay is not tinted.
        Assert.Equal(new[] { "MaleBody", "MaleUnderwear" }, AvatarTests.OverlayNames(avatar, "MaleLegs"));
        // Index 1 is MaleLegs, and overlay 1 on it is MaleUnderwear, which stays white.
        Assert.Equal(Color.white, avatar.umaData.umaRecipe.slotDataList[1].GetOverlay(1).colorData.color);

        UMADnaHumanoid dna = avatar.umaData.GetDna<UMADnaHumanoid>();
        // The avatar gets its own DNA object, so edits to the live avatar do not write back into
        // the recipe asset.
        Assert.NotSame(recipe.humanoidDNA, dna);
        Assert.Equal(0.7f, dna.height);
        Assert.Equal(0.4f, dna.noseSize);
        Assert.Same(recipe.avatarTemplate.race, avatar.umaData.umaRecipe.raceData);
        // One build raises CharacterCreated exactly once.
        Assert.Equal(1, created);
        Assert.False(avatar.umaData.dirty);
        Assert.False(marker.DrawGizmo);
    }

    [Fact]
    public void WithoutHelmetTheHairMeshIsBuiltAndDressedLegsGetNoUnderwear()
    {
        // Instantiate copies the asset, so the helmet and legs changes stay on this copy and the
        // Villager asset that other tests load is untouched.
        var recipe = Object.Instantiate(Resources.Load<AvatarRecipe>("Avatars/Recipes/Villager"));
        recipe.helmet = null;
        // A blank AvatarSlot whose slot asset only has the name "Trousers"; the name is all the
        // assertions read.
        recipe.legs = ScriptableObject.CreateInstance<AvatarSlot>();
        recipe.legs.umaSlotData = ScriptableObject.CreateInstance<SlotDataAsset>();
        recipe.legs.umaSlotData.name = "Trousers";
        var (generator, _) = CreateNpc(recipe);
        Frames(2);

        UMADynamicAvatar avatar = generator.transform.Find("avatar").GetComponent<UMADynamicAvatar>();
        // Recipe legs follow the tunic, while in the helmeted build the template's MaleLegs came
        // second. ShortHair now appears, before Satchel, since nothing hides it.
        Assert.Equal(new[] { "MaleHands", "LeatherTunic", "Trousers", "LeatherBoots", "MaleHead", "MaleEyes", "MaleInnerMouth", "Beard", "ShortHair", "Satchel" },
            AvatarTests.SlotNames(avatar));
        Assert.Equal(new[] { "MaleHead", "Eyebrow01", "HairStubble" }, AvatarTests.OverlayNames(avatar, "MaleHead"));
        // The underwear that went on MaleLegs in the first test has no bare legs to go on here,
        // and the hands keep only the body overlay.
        Assert.Equal(new[] { "MaleBody" }, AvatarTests.OverlayNames(avatar, "MaleHands"));
    }

    [Fact]
    public void SavedCustomizationBecomesTheClassAppearanceAndRebuildsItsAvatar()
    {
        // The session outlives this test, which is why the finally block sets the Mage entry back
        // to null.
        SaveSystem.Session.SetCustomization(PlayerClassType.Mage, new CustomizationSaveData
        {
            gender = PlayerGender.Male,
            bodyTextureResource = "Avatars/UMA/Overlays/MaleBody",
            bodyTone = Brown,
            hairMeshResource = "Avatars/Slots/ShortHair",
            hairTextureResource = "Avatars/UMA/Overlays/ShortHair",
            hairStubbleMeshResource = "Avatars/Slots/HairStubble",
            hairStubbleTextureResource = "Avatars/UMA/Overlays/HairStubble",
            hairColor = Color.red,
            beardMeshResource = "Avatars/Slots/Beard",
            beardTextureResource = "Avatars/UMA/Overlays/Beard",
            jawSize = 0.8f,
            height = 0.3f,
        });
        try
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.First);
            // Five frames let the scene load and the player's class avatars build.
            Frames(5);
            PlayerClassManager classes = PlayerController.GetInstance().ClassManager;
            UMADynamicAvatar avatar = classes.Mage.umaDynamicAvatar;
            // The class's model is the avatar's own GameObject, so model and umaDynamicAvatar
            // refer to one object.
            Assert.Same(classes.Mage.model, avatar.gameObject);
            // The template's seven slots, with the customization's Beard and ShortHair meshes
            // appended last.
            Assert.Equal(new[] { "MaleTorso", "MaleHands", "MaleLegs", "MaleFeet", "MaleHead", "MaleEyes", "MaleInnerMouth", "Beard", "ShortHair" },
                AvatarTests.SlotNames(avatar));
            Assert.Equal(new[] { "MaleBody", "MaleUnderwear" }, AvatarTests.OverlayNames(avatar, "MaleTorso"));
            // Index 0 is MaleTorso and overlay 0 is MaleBody, which takes the saved bodyTone.
            Assert.Equal(Brown, avatar.umaData.umaRecipe.slotDataList[0].GetOverlay(0).colorData.color);
            Assert.Equal(new[] { "MaleHead", "Eyebrow01", "HairStubble" }, AvatarTests.OverlayNames(avatar, "MaleHead"));
            // Index 8 is ShortHair and overlay 0 is its hair texture, tinted with the saved
            // hairColor.
            Assert.Equal(Color.red, avatar.umaData.umaRecipe.slotDataList[8].GetOverlay(0).colorData.color);
            // The saved jawSize lands on the DNA's jawsSize field.
            Assert.Equal(0.8f, avatar.umaData.GetDna<UMADnaHumanoid>().jawsSize);
            Assert.Equal(0.3f, avatar.umaData.GetDna<UMADnaHumanoid>().height);
            Assert.False(classes.IsAnyAvatarDirty());
            // A class without a saved customization keeps the template's look.
            Assert.Equal(new[] { "MaleTorso", "MaleHands", "MaleLegs", "MaleFeet", "MaleHead", "MaleEyes", "MaleInnerMouth" },
                AvatarTests.SlotNames(classes.Warrior.umaDynamicAvatar));
            // The Warrior's body overlay is not brown, so one class's customization does not reach
            // another class.
            Assert.NotEqual(Brown, classes.Warrior.umaDynamicAvatar.umaData.umaRecipe.slotDataList[0].GetOverlay(0).colorData.color);

            // Putting on a helmet rebuilds the same avatar: the hair mesh goes, the stubble stays.
            int updated = 0;
            // Counts rebuilds of this exact avatar object; a fresh avatar would not raise this
            // handler.
            avatar.umaData.OnCharacterUpdated += _ => updated++;
            classes.Mage.helmet = new EquipableItem { type = EquipableType.Helmet, maleAvatarSlotPath = "Avatars/Slots/IronHelmet" };
            // GenerateAvatar on the class rebuilds in one frame using the item's male slot path.
            PlayerAvatarUtils.GenerateAvatar(classes.Mage);
            Frames(1);
            // Still nine slots, with IronHelmet last where ShortHair was.
            Assert.Equal(new[] { "MaleTorso", "MaleHands", "MaleLegs", "MaleFeet", "MaleHead", "MaleEyes", "MaleInnerMouth", "Beard", "IronHelmet" },
                AvatarTests.SlotNames(avatar));
            Assert.Same(avatar, classes.Mage.umaDynamicAvatar);
            // One update event for one GenerateAvatar call.
            Assert.Equal(1, updated);
        }
        finally
        {
            // Runs even when an assertion throws, so the Mage customization never carries into
            // other tests.
            SaveSystem.Session.SetCustomization(PlayerClassType.Mage, null);
        }
    }
}
