using Beldavik.Customization;
using UMA;
using UnityEngine;
using Xunit;

/// <summary>
/// An NPC's avatar built at Start by RuntimeAvatarGenerator from the villager recipe.
/// </summary>
public class AvatarRuntimeTests : EngineTest
{
    static readonly Color Brown = new Color(0.35f, 0.22f, 0.12f);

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
        var recipe = Resources.Load<AvatarRecipe>("Avatars/Recipes/Villager");
        var (generator, marker) = CreateNpc(recipe);
        int created = 0;
        generator.CharacterCreated += () => created++;
        Frames(2);

        UMADynamicAvatar avatar = generator.transform.Find("avatar").GetComponent<UMADynamicAvatar>();
        // Template hands and legs fill the gaps; under the helmet the hair mesh is left out.
        Assert.Equal(AvatarTests.VillagerSlots, AvatarTests.SlotNames(avatar));
        // The eyebrows and the hair stubble have no mesh of their own and go on the head.
        Assert.Equal(new[] { "MaleHead", "Eyebrow01", "HairStubble" }, AvatarTests.OverlayNames(avatar, "MaleHead"));
        Assert.Equal(Brown, avatar.umaData.umaRecipe.slotDataList[4].GetOverlay(1).colorData.color);
        // Legs are missing, so the underwear goes on the skin; a Texture overlay is not tinted.
        Assert.Equal(new[] { "MaleBody", "MaleUnderwear" }, AvatarTests.OverlayNames(avatar, "MaleLegs"));
        Assert.Equal(Color.white, avatar.umaData.umaRecipe.slotDataList[1].GetOverlay(1).colorData.color);

        UMADnaHumanoid dna = avatar.umaData.GetDna<UMADnaHumanoid>();
        Assert.NotSame(recipe.humanoidDNA, dna);
        Assert.Equal(0.7f, dna.height);
        Assert.Equal(0.4f, dna.noseSize);
        Assert.Same(recipe.avatarTemplate.race, avatar.umaData.umaRecipe.raceData);
        Assert.Equal(1, created);
        Assert.False(avatar.umaData.dirty);
        Assert.False(marker.DrawGizmo);
    }

    [Fact]
    public void WithoutHelmetTheHairMeshIsBuiltAndDressedLegsGetNoUnderwear()
    {
        var recipe = Object.Instantiate(Resources.Load<AvatarRecipe>("Avatars/Recipes/Villager"));
        recipe.helmet = null;
        recipe.legs = ScriptableObject.CreateInstance<AvatarSlot>();
        recipe.legs.umaSlotData = ScriptableObject.CreateInstance<SlotDataAsset>();
        recipe.legs.umaSlotData.name = "Trousers";
        var (generator, _) = CreateNpc(recipe);
        Frames(2);

        UMADynamicAvatar avatar = generator.transform.Find("avatar").GetComponent<UMADynamicAvatar>();
        Assert.Equal(new[] { "MaleHands", "LeatherTunic", "Trousers", "LeatherBoots", "MaleHead", "MaleEyes", "MaleInnerMouth", "Beard", "ShortHair", "Satchel" },
            AvatarTests.SlotNames(avatar));
        Assert.Equal(new[] { "MaleHead", "Eyebrow01", "HairStubble" }, AvatarTests.OverlayNames(avatar, "MaleHead"));
        Assert.Equal(new[] { "MaleBody" }, AvatarTests.OverlayNames(avatar, "MaleHands"));
    }
}
