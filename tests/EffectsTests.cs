/*
 * Checks the FxPro post-processing chain, the small spell and sword effect scripts, fog switching
 * and cursor locking. Each test builds bare GameObjects, advances frames or seconds, and reads
 * transforms, materials and the recorded blits, which are named as shader:pass. Private fields are
 * reached by reflection: Set writes serialized fields, and MaterialOf reads the _mat material,
 * given the declaring type when the field belongs to a base class. FxProCamera and SpawnDirection
 * keep their object inactive while configuring it, so components start with their final settings.
 * Dispose restores full-screen resolution, because the half-resolution code changes it.
 */
using System.Linq;
using System.Reflection;
using FxProNS;
using MagicalFX;
using MagicSwordFXPack;
using UnityEngine;
using Xunit;

/// <summary>A script on the FxPro camera that processes its image first, counting the frames it did.</summary>
public class CountingSuplement : MonoBehaviour, IFxProSuplement
{
    /// <summary>
    /// The counter goes up once for each OnRenderImageExternal call. The test expects one call per
    /// frame while this script is enabled.
    /// </summary>
    public int Rendered;
    public void OnFXProEnabled() { }
    public void OnFXProDisabled() { }
    public void OnRenderImageExternal(RenderTexture source, RenderTexture destination) => Rendered++;
}

public class EffectsTests : EngineTest
{
    public override void Dispose()
    {
        // This runs before base.Dispose, so the next test starts at full resolution even if this
        // one halved it.
        Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
        base.Dispose();
    }

    /// <summary>Sets a serialized field, as the inspector would.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// A declaring type can be passed because GetField with NonPublic does not return private
    /// fields of a base class. Without it, the owner's own type is searched.
    /// </summary>
    static Material MaterialOf(object owner, System.Type declaring = null) =>
        (Material)(declaring ?? owner.GetType()).GetField("_mat", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

    /// <summary>An FxPro camera of the given quality, enabled after its settings are made.</summary>
    static T FxProCamera<T>(EffectsQuality quality) where T : FxPro
    {
        var go = new GameObject("camera");
        go.SetActive(false);
        var fx = go.AddComponent<T>();
        // Quality is set while the object is inactive, so the effects are built for it when the
        // object is enabled.
        fx.Quality = quality;
        go.SetActive(true);
        return fx;
    }

    #region FxPro

    /// <summary>
    /// Each row gives: quality, bloom sample count, aberration strength, hue count, the divisors of
    /// screen width for the aberration and depth-of-field textures, and the blur pass used for
    /// depth of field. For example, Fast on a screen w wide gives textures w/2 and w/4 wide.
    /// </summary>
    [Theory]
    [InlineData(EffectsQuality.High, 3, 50f, 10, 1, 2, "Hidden/FxPro/SeparableBlur:1")]
    [InlineData(EffectsQuality.Normal, 3, 50f, 5, 1, 2, "Hidden/FxPro/SeparableBlur:1")]
    [InlineData(EffectsQuality.Fast, 1, 25f, 3, 2, 4, "Hidden/FxPro/SeparableBlur:0")]
    public void FxProBuildsItsChainPerQualityAndRendersEachFrame(EffectsQuality quality, int bloomSamples,
        float aberration, int hues, int aberrationDivisor, int dofDivisor, string dofBlur)
    {
        FxPro fx = FxProCamera<FxPro>(quality);
        Camera camera = fx.GetComponent<Camera>();

        Material composite = MaterialOf(fx, typeof(FxPro));
        foreach (string keyword in new[] { "DEPTH_OF_FIELD", "BLOOM", "CHROMATIC_ABERRATION", "COLOR_EFFECTS", "FILM_GRAIN", "LENS_CURVATURE", "VIGNETTING" })
            Assert.True(composite.IsKeywordEnabled(keyword), keyword);
        // Lens dirt and HDR are the only features expected to stay off.
        Assert.False(composite.IsKeywordEnabled("LENS_DIRT"));
        Assert.False(Shader.IsKeywordEnabled("FXPRO_HDR"));
        // Depth of field reads depth, so the camera must have its depth texture mode set.
        Assert.True((camera.depthTextureMode & DepthTextureMode.Depth) != 0);
        Assert.Equal(0.5f, composite.GetFloat("_VignettingIntensity"));

        Material bloom = MaterialOf(fx.BloomEffect);
        Assert.Equal("Hidden/FxPro/Bloom", bloom.shader.name);
        Assert.Equal(2.5f, bloom.GetFloat("_BloomSharpness"));
        // exp(1.5) − 1 is about 3.4817, compared to 4 decimals.
        Assert.Equal(Mathf.Exp(1.5f) - 1, bloom.GetFloat("_BloomIntensity"), 4);
        Assert.True(bloom.IsKeywordEnabled("BLOOM_SAMPLES_" + bloomSamples));
        // Exactly one BLOOM_SAMPLES_ keyword may be on, so only one sample count is active at a
        // time.
        Assert.Single(bloom.shaderKeywords, k => k.StartsWith("BLOOM_SAMPLES_"));

        Material chromatic = MaterialOf(fx.ChromaticAberration);
        Assert.Equal(aberration, chromatic.GetFloat("_ChromaticAberrationStrength"));
        Assert.Equal(hues, chromatic.GetInt("_ChromaticAberrationHues"));

        Frames(1);

        // The composite is the last blit, drawn after the other passes have produced its textures.
        Assert.Equal("Hidden/FxPro/Composite:0", Graphics.Blits.Last());
        Assert.Contains("Hidden/FxPro/ChromaticAberration:0", Graphics.Blits);
        Assert.Contains("Hidden/FxPro/DepthOfField:0", Graphics.Blits);
        Assert.Contains(dofBlur, Graphics.Blits);
        Assert.Contains("Hidden/FxPro/Bloom:0", Graphics.Blits);
        Assert.Equal(Screen.width / aberrationDivisor, composite.GetTexture("_ChromaticAberrationTex").width);
        Assert.Equal(Screen.width / dofDivisor, composite.GetTexture("_DOFTex").width);
        Assert.NotNull(composite.GetTexture("_COCTex"));
        Assert.NotNull(composite.GetTexture("_BloomTex"));
        Assert.NotNull(composite.GetTexture("_FilmGrainTex"));
        Assert.True(MaterialOf(fx.DepthOfField).GetFloat("_FocalPlaneDist") > 0f);
        // A null targetTexture means the camera still renders straight to the screen.
        Assert.Null(camera.targetTexture);

        Frames(2);
        // Two more frames with no error log show the chain keeps working after its first frame.
        Assert.DoesNotContain(Log, l => l.type == LogType.Error);
    }

    [Fact]
    public void FxProDropsTheKeywordOfAnEffectTurnedOff()
    {
        FxPro fx = FxProCamera<FxPro>(EffectsQuality.Normal);
        Material composite = MaterialOf(fx, typeof(FxPro));

        fx.BloomEffect.Strength = 0f;
        fx.Vignetting.Intensity = 0f;
        // Zero strength and zero intensity turn bloom and vignetting off, and Init rebuilds the
        // keywords from the new values.
        fx.Init();
        Frames(1);

        Assert.False(composite.IsKeywordEnabled("BLOOM"));
        Assert.False(composite.IsKeywordEnabled("VIGNETTING"));
        Assert.True(composite.IsKeywordEnabled("DEPTH_OF_FIELD"));
        Assert.DoesNotContain("Hidden/FxPro/Bloom:0", Graphics.Blits);
        // _BloomTex stays null because no bloom pass ran.
        Assert.Null(composite.GetTexture("_BloomTex"));
        Assert.Equal("Hidden/FxPro/Composite:0", Graphics.Blits.Last());
    }

    [Fact]
    public void FxProNonOptimizedRendersThroughOnRenderImage()
    {
        FxProNonOptimized fx = FxProCamera<FxProNonOptimized>(EffectsQuality.Normal);

        Frames(1);

        Assert.True(Logged("FxProNonOptimized OnRenderImage"));
        // The composite runs exactly once in the frame, through OnRenderImage.
        Assert.Single(Graphics.Blits, b => b == "Hidden/FxPro/Composite:0");
        Assert.Contains("Hidden/FxPro/Bloom:0", Graphics.Blits);
    }

    [Fact]
    public void FxProRunsItsChainOnceAfterEachEnabledSupplementAndOnTheCameraImageWhenNoneIsEnabled()
    {
        var go = new GameObject("camera");
        go.SetActive(false);
        FxPro fx = go.AddComponent<FxPro>();
        var suplement = go.AddComponent<CountingSuplement>();
        go.SetActive(true);
        // Init again, as the inspector does on each edit.
        fx.Init();
        Frames(1);
        // With the supplement enabled, its pass runs once and the composite runs once, even after
        // the second Init.
        Assert.Equal(1, suplement.Rendered);
        Assert.Single(Graphics.Blits, b => b == "Hidden/FxPro/Composite:0");

        suplement.enabled = false;
        Frames(1);
        // Once the supplement is disabled it is not called again, so the count stays 1, and the
        // composite is still blitted once.
        Assert.Equal(1, suplement.Rendered);
        Assert.Single(Graphics.Blits, b => b == "Hidden/FxPro/Composite:0");
    }

    [Fact]
    public void HalfResolutionHalvesTheStoredBaseResolutionOnce()
    {
        var go = new GameObject("camera");
        go.SetActive(false);
        FxPro fx = go.AddComponent<FxPro>();
        // Set before activation, so the screen is halved when the component first starts.
        fx.HalfResolution = true;
        go.SetActive(true);

        // 1920×1080 becomes 960×540, and the full 1920 is kept in PlayerPrefs as the base width.
        Assert.Equal(960, Screen.width);
        Assert.Equal(540, Screen.height);
        Assert.Equal(1920, PlayerPrefs.GetInt("ScreenResolutionWidth"));

        fx.enabled = false;
        fx.enabled = true;
        // Re-enabling halves the stored base, not the current 960, so the width stays 960 instead
        // of dropping to 480.
        Assert.Equal(960, Screen.width);

        PlayerPrefs.SetInt("ScreenResolutionWidth", 1280);
        PlayerPrefs.SetInt("ScreenResolutionHeight", 720);
        fx.enabled = false;
        fx.enabled = true;
        // A stored base of 1280×720 gives 640×360 on the next enable.
        Assert.Equal(640, Screen.width);
        Assert.Equal(360, Screen.height);

        Screen.SetResolution(1920, 1080, true);
        new GameObject("half").AddComponent<halfresolution>();
        Frames(2);
        // halfresolution alone turns a full 1920×1080 into 960×540 within two frames.
        Assert.Equal(960, Screen.width);
        Assert.Equal(540, Screen.height);
    }

    #endregion

    #region Spell and sword FX

    [Fact]
    public void MoversMoveAndTurnTheirEffect()
    {
        var mover = new GameObject("mover").AddComponent<FX_Mover>();
        // FX_Mover's Rigidbody is not added here, so it comes with the script. Gravity is turned
        // off so only the script moves the body.
        mover.GetComponent<Rigidbody>().useGravity = false;
        mover.Speed = 2f;
        var drifter = new GameObject("drifter").AddComponent<FX_MoverRandom>();
        var pushed = new GameObject("pushed").AddComponent<FX_AddForceForward>();
        pushed.GetComponent<Rigidbody>().useGravity = false;
        var spinner = new GameObject("spinner").AddComponent<FX_Rotation>();
        spinner.Speed = new Vector3(0, 1, 0);

        Seconds(1f);

        // After 1 s the mover at speed 2 has gone 2 units along z, and the drifter has gone 1
        // unit.
        Assert.Equal(2f, mover.transform.position.z, 1);
        Assert.Equal(1f, drifter.transform.position.z, 1);
        // The pushed body's z velocity is 300 × fixedDeltaTime, for example 6 at a step of 0.02 s,
        // and it has moved forward.
        Assert.Equal(300f * Time.fixedDeltaTime, pushed.GetComponent<Rigidbody>().velocity.z, 3);
        Assert.True(pushed.transform.position.z > 0f);
        Assert.Equal(50f, spinner.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void RandomRotationAndScaleStayWithinTheirRanges()
    {
        // Seeding makes the random rotation and scale the same on every run, so the check that the
        // yaw is not 0 is repeatable.
        Random.InitState(3);
        var rotationFx = new GameObject("rotation");
        rotationFx.SetActive(false);
        Set(rotationFx.AddComponent<FX_RandomRotation>(), "m_rotation", new Vector3(0, 30, 0));
        var scaleFx = new GameObject("scale");
        // A starting scale of 2 with m_minScale 0.5 should give one uniform size between 1 and 2
        // on all axes.
        scaleFx.transform.localScale = new Vector3(2, 2, 2);
        scaleFx.SetActive(false);
        FX_RandomScale scale = scaleFx.AddComponent<FX_RandomScale>();
        Set(scale, "m_minScale", 0.5f);

        rotationFx.SetActive(true);
        scaleFx.SetActive(true);

        // DeltaAngle maps eulerAngles' 0 to 360 range onto −180 to 180, so a yaw of 330 reads as
        // −30 and fits the ±30 range.
        float yaw = Mathf.DeltaAngle(0f, rotationFx.transform.eulerAngles.y);
        Assert.InRange(yaw, -30f, 30f);
        Assert.NotEqual(0f, yaw);
        Assert.Equal(0f, rotationFx.transform.eulerAngles.x, 3);
        float size = scaleFx.transform.localScale.x;
        Assert.InRange(size, 1f, 2f);
        Assert.Equal(size, scaleFx.transform.localScale.y);

        scale.AssignRandomScale();
        // A later call stays within the same 1 to 2 range.
        Assert.InRange(scaleFx.transform.localScale.x, 1f, 2f);
    }

    [Fact]
    public void FadeOutLowersTheTintAlphaAndResetRestoresIt()
    {
        var go = new GameObject("fade");
        var material = new Material(Shader.Find("Particles/Additive"));
        material.SetColor("_TintColor", new Color(1, 1, 1, 0.8f));
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        FX_FadeOutMaterial fade = go.AddComponent<FX_FadeOutMaterial>();

        Seconds(0.25f);
        // Renderer.material makes a copy for this renderer, so the copy fades to about 0.25 while
        // the shared material keeps 0.8.
        Color tint = go.GetComponent<Renderer>().material.GetColor("_TintColor");
        Assert.Equal(0.25f, tint.a, 1);
        Assert.Equal(0.8f, material.GetColor("_TintColor").a);

        fade.ResetColor();
        // ResetColor sets the copy back to the starting alpha of 0.8.
        Assert.Equal(0.8f, go.GetComponent<Renderer>().material.GetColor("_TintColor").a);
    }

    [Fact]
    public void PositionPutsTheEffectOnTheGround()
    {
        var ground = new GameObject("ground").AddComponent<BoxCollider>();
        ground.size = new Vector3(20, 1, 20);
        // Centered at y −0.5 with height 1, the box's top face is at y 0, and it spans x from −10
        // to 10.
        ground.transform.position = new Vector3(0, -0.5f, 0);
        var fx = new GameObject("fx").AddComponent<FX_Position>();
        fx.transform.position = new Vector3(1, 5, 1);
        fx.Offset = new Vector3(0, 0.001f, 0);
        fx.SpawnOnStart = true;

        Frames(1);
        // The effect drops from y 5 to the ground at 0 and sits 0.001 above it because of the
        // offset.
        Assert.Equal(new Vector3(1, 0.001f, 1), fx.transform.position);

        fx.SpawnNormal(new Vector3(30, 5, 0));
        // At x 30 the point is beyond the ground, and the effect keeps its height of 5 plus the
        // 0.001 offset.
        Assert.Equal(new Vector3(30, 5.001f, 0), fx.transform.position);
    }

    [Fact]
    public void ShakeCameraShakesTheFxCameraWhichSettlesBack()
    {
        var camera = new GameObject("camera").AddComponent<FX_Camera>();
        camera.transform.position = new Vector3(0, 1, -10);
        // One frame passes at (0, 1, −10) before the blast is created.
        Frames(1);

        new GameObject("blast").AddComponent<FX_ShakeCamera>().Power = new Vector3(0, 1, 0);
        Frames(2);
        // Power (0, 1, 0) shakes only y. After two frames y is more than 0.05 away from 1.
        Assert.True(Mathf.Abs(camera.transform.position.y - 1f) > 0.05f);

        Seconds(3f);
        // After 3 s y is back at 1 to two decimals, and z has not moved at all.
        Assert.Equal(1f, camera.transform.position.y, 2);
        Assert.Equal(-10f, camera.transform.position.z);
    }

    static FX_SpawnDirectionPooled SpawnDirection(int fragments)
    {
        var template = new GameObject("ice shard");
        template.AddComponent<ParticleSystem>();
        // Each fragment is a copy of this template, with a ParticleSystem and a
        // PooledParticleEffect, which is how the tests find fragments.
        template.AddComponent<PooledParticleEffect>();
        template.AsPrefab();

        var go = new GameObject("ice wall");
        go.SetActive(false);
        FX_SpawnDirectionPooled spawner = go.AddComponent<FX_SpawnDirectionPooled>();
        Set(spawner, "m_template", template);
        Set(spawner, "m_fragmentName", "ice");
        Set(spawner, "m_direction", Vector3.forward);
        Set(spawner, "m_numberOfFragments", fragments);
        Set(spawner, "m_spawnFrequency", 0.1f);
        Set(spawner, "m_despawnFrequency", 0.1f);
        Set(spawner, "m_spacing", 2f);
        // Fragments appear every 0.1 s, 2 units apart along +z, and each lives 1 s.
        Set(spawner, "m_duration", 1f);
        // Steps higher than 0.5 are not climbed, and the all-ones mask lets every layer count as
        // an obstacle.
        Set(spawner, "m_maxStepHeight", 0.5f);
        Set(spawner, "m_collisionMask", (LayerMask)~0);
        Set(spawner, "m_playOnStart", true);
        go.SetActive(true);
        return spawner;
    }

    [Fact]
    public void SpawnDirectionPooledLaysFragmentsAlongItsDirectionAndReusesThem()
    {
        FX_SpawnDirectionPooled spawner = SpawnDirection(3);

        Seconds(0.35f);
        PooledParticleEffect[] fragments = Object.FindObjectsOfType<PooledParticleEffect>()
            .OrderBy(f => f.transform.position.z).ToArray();
        // Within 0.35 s three spawns at 0.1 s intervals are out, at z 0, 2 and 4.
        Assert.Equal(new[] { 0f, 2f, 4f }, fragments.Select(f => f.transform.position.z));
        // Names combine the fragment name with the spawner's instance id, so fragments from
        // different spawners get different names.
        Assert.All(fragments, f => Assert.Equal("[POOLED_EFFECT]_ice_" + spawner.gameObject.GetInstanceID(), f.name));
        Assert.All(fragments, f => Assert.True(f.GetComponent<ParticleSystem>().isPlaying));

        Seconds(1.5f);
        // By 1.85 s every fragment has lived its 1 s and been deactivated, not destroyed.
        Assert.All(fragments, f => Assert.False(f.gameObject.activeSelf));
        Assert.All(fragments, f => Assert.False(f.GetComponent<ParticleSystem>().isPlaying));

        var wall = new GameObject("wall").AddComponent<BoxCollider>();
        wall.size = new Vector3(4, 4, 0.2f);
        // The wall is 4 tall and sits at z 3, between the fragment spots at 2 and 4, so the replay
        // lays only two fragments.
        wall.transform.position = new Vector3(0, 1, 3);
        spawner.Play();
        Seconds(0.35f);

        PooledParticleEffect[] again = Object.FindObjectsOfType<PooledParticleEffect>();
        Assert.Equal(2, again.Length);
        // Both fragments of the replay are objects from the first run, taken back from the pool.
        Assert.All(again, f => Assert.Contains(f, fragments));
    }

    [Fact]
    public void DestroyingTheSpawnerDestroysItsPooledFragments()
    {
        FX_SpawnDirectionPooled spawner = SpawnDirection(3);
        Seconds(0.35f);
        PooledParticleEffect[] fragments = Object.FindObjectsOfType<PooledParticleEffect>();
        Assert.Equal(3, fragments.Length);

        Object.Destroy(spawner.gameObject);
        Frames(2);

        // After Destroy and two frames every fragment equals null, which is how Unity reports a
        // destroyed object.
        Assert.All(fragments, f => Assert.True(f == null));
    }

    [Fact]
    public void SwordFxFacesTheCameraSwitchesOffAndBackOn()
    {
        var camera = new GameObject("camera") { tag = "MainCamera" }.AddComponent<Camera>();
        camera.transform.rotation = Quaternion.Euler(10, 40, 0);
        var billboard = new GameObject("billboard").AddComponent<BillBoard>();

        var slash = new GameObject("slash");
        var spark = new GameObject("spark");
        spark.transform.SetParent(slash.transform, false);
        slash.AddComponent<ActiveSelf>();
        spark.SetActive(false);
        // ActiveSelf turns the inactive spark on when the slash is enabled. After the 0.5 s
        // timeout the slash is deactivated, not destroyed, so it can be switched on again.
        slash.AddComponent<DestroySelf>().SetTimeOut(0.5f);

        Frames(1);
        // Quaternion == tolerates tiny differences, so this checks that the billboard faces the
        // same way as the main camera.
        Assert.True(billboard.transform.rotation == camera.transform.rotation);

        Seconds(0.6f);
        Assert.False(slash.activeSelf);

        slash.SetActive(true);
        Assert.True(spark.activeSelf);
        Seconds(0.3f);
        // At 0.3 s after being switched back on, less than the 0.5 s timeout, the slash is still
        // active.
        Assert.True(slash.activeSelf);
    }

    #endregion

    #region Fog and cursor

    [Fact]
    public void FogTogglesOnAndOff()
    {
        // Fog is forced off first, so the first toggle starts from a known state.
        RenderSettings.fog = false;
        var fog = new GameObject("fog").AddComponent<ChangeFogVisibility>();

        fog.ToggleFog();
        Assert.True(RenderSettings.fog);
        fog.ToggleFog();
        Assert.False(RenderSettings.fog);
        fog.EnableFog();
        Assert.True(RenderSettings.fog);
        fog.DisableFog();
        Assert.False(RenderSettings.fog);
    }

    [Fact]
    public void EscapeTogglesTheCursorLock()
    {
        new GameObject("cursor").AddComponent<MouseCursorhide>();
        Frames(1);
        // After one frame the cursor is locked and hidden.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);

        Input.SetPressed("escape", true);
        Frames(1);
        Input.SetPressed("escape", false);
        // One frame of escape unlocks the cursor and shows it.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        Frames(1);
        // A frame without escape changes nothing, so the toggle acts only on a press.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);

        Input.SetPressed("escape", true);
        Frames(1);
        Input.SetPressed("escape", false);
        // A second press locks and hides the cursor again.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
    }

    #endregion
}
