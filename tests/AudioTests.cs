/*
 * Tests footstep, hit and dynamic-group sounds against MasterAudio. The helpers build sound groups
 * whose variation children each hold a 0.3 s clip, a 10 m ground box, and footstep controllers
 * whose private fields are set by reflection. Each test triggers the controller, through animation
 * events or SendMessage, and checks which variation's AudioSource is playing.
 */
using System.Reflection;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class AudioTests : EngineTest
{
    /// <summary>Sets a serialized field, as a scene file would.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>A sound group with one voice per name, each with a 0.3 s clip.</summary>
    static GameObject Group(string name, params string[] variations)
    {
        var group = new GameObject(name);
        group.AddComponent<MasterAudioGroup>();
        foreach (string v in variations)
        {
            var voice = new GameObject(v);
            voice.transform.SetParent(group.transform, false);
            voice.AddComponent<SoundGroupVariation>().VarAudio.clip = new AudioClip { length = 0.3f };
        }
        return group;
    }

    /// <summary>
    /// A variation is looked up by the child name given to Group.
    /// </summary>
    static AudioSource Voice(GameObject group, string variation) =>
        group.transform.Find(variation).GetComponent<SoundGroupVariation>().VarAudio;

    /// <summary>
    /// The 1 m high box is centred at y = -0.5, so its top surface is at y = 0, under a walker at
    /// the origin.
    /// </summary>
    static GameObject Ground(int layer, string tag = "Untagged")
    {
        var ground = new GameObject("ground") { layer = layer, tag = tag };
        ground.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
        ground.transform.position = new Vector3(0, -0.5f, 0);
        return ground;
    }

    static FootstepsController Walker(FootstepsFilterType filter, int surfaceMask, params FootstepsVariation[] ground)
    {
        var walker = new GameObject("walker").AddComponent<FootstepsController>();
        Set(walker, "m_allowFootsteps", true);
        Set(walker, "m_filterType", filter);
        Set(walker, "m_surfaceMask", (LayerMask)surfaceMask);
        // The water entry is the same for every walker and uses the Water group.
        Set(walker, "m_groundFootsteps", ground);
        Set(walker, "m_waterFootsteps", new FootstepsVariation { soundGroup = "Water", leftFootVariation = "L", rightFootVariation = "R" });
        return walker;
    }

    /// <summary>
    /// By default the entry has no tag and no layers, so it matches no filter and serves only as
    /// the default.
    /// </summary>
    static FootstepsVariation Steps(string group, string tag = null, int layers = 0) =>
        new FootstepsVariation { soundGroup = group, leftFootVariation = "L", rightFootVariation = "R", tagFilter = tag, layerFilter = layers };

    [Fact]
    public void FootstepsPlayTheTaggedGroundsGroupWithTheFootsVariationAtTheCharacter()
    {
        GameObject stone = Group("Stone", "L", "R"), grass = Group("Grass", "L", "R");
        Ground(0, "Grass");
        FootstepsController walker = Walker(FootstepsFilterType.Tag, 1, Steps("Stone", "Stone"), Steps("Grass", "Grass"));
        walker.transform.position = new Vector3(2, 0, 3);
        // A walk clip names the foot by its int; the last event's foot is mistyped as a string.
        var walk = new AnimationClip { length = 1f };
        walk.AddEvent(new AnimationEvent { time = 0.1f, functionName = "OnFootOnGround", intParameter = 0 });
        walk.AddEvent(new AnimationEvent { time = 0.5f, functionName = "OnFootOnGround", intParameter = 1 });
        walk.AddEvent(new AnimationEvent { time = 0.7f, functionName = "OnFootOnGround", stringParameter = "right" });
        var animator = walker.gameObject.AddComponent<Animator>();
        animator.AddClip("IsWalking", walk);
        animator.SetBool("IsWalking", true);

        // Event times add up: the left foot fires at 0.1 s, the right foot at 0.5 s (checked at
        // 0.6 s), and the string event at 0.7 s fails and logs an error (checked at 1.2 s).
        Seconds(0.2f);
        Assert.True(Voice(grass, "L").isPlaying);
        Assert.False(Voice(grass, "R").isPlaying);
        Assert.False(Voice(stone, "L").isPlaying);
        Assert.Equal(new Vector3(2, 0, 3), Voice(grass, "L").transform.position);

        Seconds(0.4f);
        Assert.True(Voice(grass, "R").isPlaying);
        Seconds(0.6f);
        Assert.True(Logged("Failed to call function OnFootOnGround of class FootstepsController", LogType.Error));
        Assert.False(animator.GetBool("IsWalking"));
    }

    [Fact]
    public void FootstepsMatchTheGroundsLayerElsePlayTheDefault()
    {
        GameObject stone = Group("Stone", "L", "R"), grass = Group("Grass", "L", "R");
        GameObject ground = Ground(8);
        // The mask 1 | 1 << 8 (257) covers layers 0 and 8; the Grass entry lists only layer 8.
        FootstepsController walker = Walker(FootstepsFilterType.Layer, 1 | 1 << 8, Steps("Stone"), Steps("Grass", layers: 1 << 8));
        Frames(1);
        walker.SendMessage("OnFootOnGround", 0);
        Assert.True(Voice(grass, "L").isPlaying);

        // Ground on a layer no entry lists: the default entry (index 0).
        ground.layer = 0;
        Frames(1);
        walker.SendMessage("OnFootOnGround", 0);
        Assert.True(Voice(stone, "L").isPlaying);

        // Nothing under the character: the default entry again.
        Seconds(0.5f);
        Assert.False(Voice(stone, "L").isPlaying);
        walker.transform.position = new Vector3(0, 5, 0);
        Frames(1);
        walker.SendMessage("OnFootOnGround", 0);
        Assert.True(Voice(stone, "L").isPlaying);
    }

    [Fact]
    public void FootstepsPlayTheWaterGroupWhileInWater()
    {
        GameObject grass = Group("Grass", "L", "R"), water = Group("Water", "L", "R");
        Ground(0, "Grass");
        FootstepsController walker = Walker(FootstepsFilterType.Tag, 1, Steps("Grass", "Grass"));
        Frames(1);

        // While in water, the water entry replaces any ground match.
        walker.SendMessage("OnCharacterEnterWater");
        walker.SendMessage("OnFootOnGround", 1);
        Assert.True(Voice(water, "R").isPlaying);
        Assert.False(Voice(grass, "R").isPlaying);

        walker.SendMessage("OnCharacterExitWater");
        walker.SendMessage("OnFootOnGround", 1);
        Assert.True(Voice(grass, "R").isPlaying);
    }

    [Fact]
    public void HorsePlaysItsGroundOrWaterGroup()
    {
        GameObject ground = Group("HorseGround", "step"), water = Group("HorseWater", "splash");
        var horse = new GameObject("horse").AddComponent<HorseFootstepsController>();
        Set(horse, "m_allowFootsteps", true);
        Set(horse, "m_groundFootstepsGroup", "HorseGround");
        Set(horse, "m_waterFootstepsGroup", "HorseWater");

        horse.SendMessage("OnFootOnGround");
        Assert.True(Voice(ground, "step").isPlaying);
        Assert.False(Voice(water, "splash").isPlaying);

        horse.SendMessage("OnHorseEnterWater");
        horse.SendMessage("OnFootOnGround");
        Assert.True(Voice(water, "splash").isPlaying);
    }

    [Fact]
    public void DynamicSoundGroupManagerCreatesItsGroupsOnAwake()
    {
        GameObject prefab = new GameObject("DynamicGroups").AsPrefab();
        Group("Chime", "one").transform.SetParent(prefab.transform, false);
        var holder = new GameObject("audio");
        // With the holder inactive, the manager has not yet created its groups, so PlaySound finds
        // no "Chime".
        holder.SetActive(false);
        Set(holder.AddComponent<DynamicSoundGroupManager>(), "m_dynamicSoundGroups", new[] { prefab });
        Assert.Null(MasterAudio.PlaySound("Chime"));

        holder.SetActive(true);
        PlaySoundResult result = MasterAudio.PlaySound("Chime");
        Assert.True(result.SoundPlayed);
        Assert.True(result.ActingVariation.VarAudio.isPlaying);
    }

    [Fact]
    public void SoundOnHitPitchFollowsTimeScaleWithAFloorOfHalf()
    {
        var clip = new AudioClip { name = "hit" };
        var sound = new GameObject("hit").AddComponent<AS_SoundOnHit>();
        sound.Sounds = new[] { clip };
        // The pitch follows the time scale but never goes below 0.5: at 0.2 the pitch is 0.5, and
        // at 0.8 it is 0.8.
        Time.timeScale = 0.2f;
        Frames(1);
        AudioSource source = sound.GetComponent<AudioSource>();
        Assert.Equal(0.5f, source.pitch);
        Assert.Same(clip, source.LastOneShot);

        Time.timeScale = 0.8f;
        Frames(1);
        Assert.Equal(0.8f, source.pitch);
    }
}
