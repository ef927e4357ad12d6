/*
 * Post-processing camera component that applies bloom, depth of field, chromatic aberration, color
 * grading, film grain, lens curvature, lens dirt and vignetting, composited in one blit through a
 * shared composite material. Init runs from OnEnable and OnValidate, sets shader keywords and
 * passes the shared material or quality setting to each effect. Each frame, unless an FxOptimizer
 * script is active on the camera, OnPreRender points the camera at a temporary texture and
 * OnPostRender runs enabled supplements and then RenderEffects to the screen.
 * RenderEffectsInternal downsamples the frame for depth of field and bloom, then binds their
 * outputs and composites with pass 0.
 */
using System.Collections.Generic;
using FxProNS;
using AltaVo;
using UnityEngine;

/// <summary>
/// Main FxPro script.
/// </summary>
[AddComponentMenu("Image Effects/FxPro3™")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
// ReSharper disable once CheckNamespace
public class FxPro : MonoBehaviour, INonWaterImageEffect
{
  /// <summary>
  /// Fast quality gives smaller blur radii and a second downsample before depth of field and bloom.
  /// </summary>
  public EffectsQuality Quality = EffectsQuality.Normal;
  /// <summary>
  /// OnValidate resets this to false before re-running Init.
  /// </summary>
  public bool HalfResolution;

  public BloomEffect BloomEffect = new BloomEffect();
  public DepthOfField DepthOfField = new DepthOfField();
  public LensCurvature LensCurvature = new LensCurvature();
  public ColorEffects ColorEffects = new ColorEffects();
  public FilmGrainEffect FilmGrain = new FilmGrainEffect();
  public LensDirtEffect LensDirt = new LensDirtEffect();
  public VignettingEffect Vignetting = new VignettingEffect();
  public ChromaticAberrationEffect ChromaticAberration = new ChromaticAberrationEffect();

  /// <summary>
  /// Components on this GameObject implementing IFxProSuplement; they are told when FxPro is
  /// enabled or disabled, and the enabled ones process the frame in OnPostRender.
  /// </summary>
  private List<IFxProSuplement> _suplements = new List<IFxProSuplement>();

  private Material _mat;

  private Camera _effectCamera;

  private bool _fxOptimizerFound;
  
  /// <summary>
  /// Acquired in OnPreRender and released at the end of OnPostRender, so they are only valid
  /// between those two calls.
  /// </summary>
  private RenderTexture _sourceRenderTexture, _destinationRenderTexture;

  public static bool ShouldDownsampleTwice(EffectsQuality quality)
  {
    return quality == EffectsQuality.Fast;
  }

  /// <summary>
  /// Created on first use and again after OnDisable destroys it, because a destroyed Unity object
  /// compares equal to null.
  /// </summary>
  private Material Mat
  {
    get
    {
      if (null == _mat)
        _mat = new Material(Shader.Find("Hidden/FxPro/Composite")) {hideFlags = HideFlags.HideAndDontSave};
      return _mat;
    }
  }

  private Camera EffectCamera
  {
    get { return _effectCamera ?? (_effectCamera = GetComponent<Camera>()); }
  }

  public bool CameraHasOtherImageEffects
  {
    get { return Utils.HasImageEffects(EffectCamera, GetType()); }
  }

  /// <summary>
  /// If the platform lacks image effects or render textures, the component disables itself and
  /// nothing else is set up.
  /// </summary>
  public void Init()
  {
    if (!SystemInfo.supportsImageEffects || !SystemInfo.supportsRenderTextures)
    {
      Debug.LogError("Image effects are not supported on this platform.");
      enabled = false;
      return;
    }

    if (HalfResolution)
      DecreaseResolution(2);

    // Shader.EnableKeyword is global, so FXPRO_HDR affects every shader, not just this material.
    if (EffectCamera.hdr)
      Shader.EnableKeyword("FXPRO_HDR");
    else
      Shader.DisableKeyword("FXPRO_HDR");

    if (DepthOfField.Enabled || ColorEffects.Enabled)
      Utils.EnableDepthTexture(EffectCamera);
    
    InitSuplements();
    // Keywords are set before the effects' Init calls, which then write their parameters into the
    // same material.
    InitSelfMaterial();
    InitFxOptimizerState();

    DepthOfField.Init(Quality, EffectCamera);
    BloomEffect.Init(Quality);
    ChromaticAberration.Init(Quality);
    LensCurvature.Init(EffectCamera, Mat);
    ColorEffects.Init(Mat);
    FilmGrain.Init(Mat);
    Vignetting.Init(Mat);
    LensDirt.Init(Mat);
  }

  private void InitSuplements()
  {
    // Supplements are gathered from this GameObject, replacing any gathered by an earlier Init. The
    // list is also cleared in OnDisable.
    _suplements.Clear();
    _suplements.AddRange(GetComponents<IFxProSuplement>());
  }
  
  /// <summary>
  /// Only six keywords are set here; lens dirt and vignetting toggle their own keywords in their
  /// Init.
  /// </summary>
  private void InitSelfMaterial()
  {
    SetKeywordState(Mat, "DEPTH_OF_FIELD", DepthOfField.Enabled);
    SetKeywordState(Mat, "BLOOM", BloomEffect.Enabled);
    SetKeywordState(Mat, "CHROMATIC_ABERRATION", ChromaticAberration.Enabled);
    SetKeywordState(Mat, "COLOR_EFFECTS", ColorEffects.Enabled);
    SetKeywordState(Mat, "FILM_GRAIN", FilmGrain.Enabled);
    SetKeywordState(Mat, "LENS_CURVATURE", LensCurvature.Enabled);
  }

  public static void SetKeywordState(Material mat, string keyword, bool state)
  {
    if (state)
      mat.EnableKeyword(keyword);
    else
      mat.DisableKeyword(keyword);
  }

  /// <summary>
  /// The first native resolution seen is stored in PlayerPrefs, so repeated calls divide that
  /// stored value rather than the already reduced one: 1920x1080 stored with decreaseBy 2 stays
  /// 960x540 on every Init.
  /// </summary>
  private static void DecreaseResolution(int decreaseBy)
  {
    if (!PlayerPrefs.HasKey("ScreenResolutionWidth"))
      PlayerPrefs.SetInt("ScreenResolutionWidth", Screen.currentResolution.width);
    if (!PlayerPrefs.HasKey("ScreenResolutionHeight"))
      PlayerPrefs.SetInt("ScreenResolutionHeight", Screen.currentResolution.height);
    var x = PlayerPrefs.GetInt("ScreenResolutionWidth");
    var y = PlayerPrefs.GetInt("ScreenResolutionHeight");
    Screen.SetResolution(x / decreaseBy, y / decreaseBy, Screen.fullScreen, Screen.currentResolution.refreshRate);
  }

  public void OnEnable()
  {
    // Init fills _suplements, so it must run before the supplements are notified.
    Init();

    foreach(var sup in _suplements)
      sup.OnFXProEnabled();
  }

  /// <summary>
  /// Releases the composite material, all pooled render textures and each effect's resources, then
  /// notifies and forgets the supplements.
  /// </summary>
  public void OnDisable()
  {
    if (null != Mat)
      DestroyImmediate(Mat);

    RenderTextureManager.ReleaseAllRenderTextures();

    BloomEffect.Dispose();
    DepthOfField.Dispose();
    LensCurvature.Dispose();
    ColorEffects.Dispose();
    FilmGrain.Dispose();
    LensDirt.Dispose();
    Vignetting.Dispose();
    ChromaticAberration.Dispose();

    foreach (var sup in _suplements)
      sup.OnFXProDisabled();
    _suplements.Clear();
  }

  public void OnValidate()
  {
    HalfResolution = false;
    Init();
  }

  /// <summary>
  /// Chromatic aberration and the half-size copy are bound to the material before depth of field
  /// and bloom run, because those read the downsampled texture.
  /// </summary>
  private void RenderEffectsInternal(RenderTexture source, RenderTexture destination)
  {
    source.filterMode = FilterMode.Bilinear;

    FilmGrain.Update();

    RenderTexture curRtColor = source;
    RenderTexture chromaticAberrationTexture = null;
    // High-quality chromatic aberration samples the full-resolution source; otherwise it uses the
    // downsampled copy made just below.
    if (ChromaticAberration.RenderHighQuality)
      chromaticAberrationTexture = ChromaticAberration.ApplyEffect(curRtColor);
    var tempRtColorHalf = RenderTextureHelper.Downsample(curRtColor, 2.0f);

    if (!ChromaticAberration.RenderHighQuality)
      chromaticAberrationTexture = ChromaticAberration.ApplyEffect(tempRtColorHalf);

    Mat.SetTexture("_ChromaticAberrationTex", chromaticAberrationTexture);

    // This second downsample happens after chromatic aberration, so low-quality aberration still
    // gets the once-downsampled texture.
    if(ShouldDownsampleTwice(Quality))
      tempRtColorHalf = RenderTextureHelper.Downsample(tempRtColorHalf, 2.0f);

    // First is the blurred color, Second the circle-of-confusion texture; both are the default
    // value when depth of field is disabled.
    Tuple2<RenderTexture> res = DepthOfField.Render(tempRtColorHalf);
    Mat.SetTexture("_DOFTex", res.First);

    Mat.SetTexture("_COCTex", res.Second);

    // When depth of field visualization is on, the COC texture has already been drawn to
    // destination and compositing is skipped.
    if (DepthOfField.VisualizeEffect(res.Second, destination))
      return;

    var bloomTexture = BloomEffect.Render(tempRtColorHalf);
    Mat.SetTexture("_BloomTex", bloomTexture);

    Graphics.Blit(curRtColor, destination, Mat, 0);
  }

  protected void RenderEffects(RenderTexture source, RenderTexture destination)
  {
    RenderEffectsInternal(source, destination);
    // Every texture requested from RenderTextureManager during the frame is released here, so none
    // survive into the next frame.
    RenderTextureManager.ReleaseAllRenderTextures();
  }

  private void InitFxOptimizerState()
  {
    _fxOptimizerFound = IsScriptAttachedAndEnabled("FxOptimizer");
  }

  public bool IsScriptAttachedAndEnabled(string scriptName)
  {
    return Utils.IsScriptAttachedAndEnabled(EffectCamera, scriptName);
  }

  public void OnPreRender()
  {
    if (_fxOptimizerFound)
      return;

    // The format is half-float when the camera renders HDR and 8-bit ARGB otherwise; both textures
    // match the camera's pixel size.
    _sourceRenderTexture = RenderTexture.GetTemporary(EffectCamera.pixelWidth, EffectCamera.pixelHeight, 8,
                                        EffectCamera.hdr
                                        ? RenderTextureFormat.ARGBHalf
                                        : RenderTextureFormat.ARGB32);

    _destinationRenderTexture = RenderTexture.GetTemporary(EffectCamera.pixelWidth, EffectCamera.pixelHeight, 8,
                                        EffectCamera.hdr
                                        ? RenderTextureFormat.ARGBHalf
                                        : RenderTextureFormat.ARGB32);

    // Redirects this frame's camera output into the source texture so OnPostRender can process it.
    EffectCamera.targetTexture = _sourceRenderTexture;
  }

  public void OnPostRender()
  {
    if (_fxOptimizerFound)
      return;

    // Cleared before blitting to a null destination so the result reaches the screen instead of
    // the source texture.
    EffectCamera.targetTexture = null;

    // Each enabled supplement reads the unprocessed source, writes the destination, and the
    // effects are rendered from that destination to the screen, once per enabled supplement.
    if (_suplements.Exists(suplement => suplement.enabled))
    {
      foreach (var suplement in _suplements)
        if (suplement.enabled)
        {
          suplement.OnRenderImageExternal(_sourceRenderTexture, _destinationRenderTexture);
          RenderEffects(_destinationRenderTexture, null);
        }
    }
    else
      RenderEffects(_sourceRenderTexture, null);

    RenderTexture.ReleaseTemporary(_sourceRenderTexture);
    RenderTexture.ReleaseTemporary(_destinationRenderTexture);
  }

  /// <summary>
  /// Explicit interface member that maps straight onto MonoBehaviour.enabled.
  /// </summary>
  bool INonWaterImageEffect.enabled
  {
    get { return enabled; }
    set { enabled = value;  }
  }
}


/// <summary>
/// Runs the effects through OnRenderImage with the source and destination Unity supplies; its empty
/// OnPreRender and OnPostRender hide the base ones that manage temporary textures.
/// </summary>
public class FxProNonOptimized : FxPro
{
  [ImageEffectTransformsToLDR]
  public void OnRenderImage(RenderTexture source, RenderTexture destination)
  {
    Debug.Log("FxProNonOptimized OnRenderImage");
    RenderEffects(source, destination);
  }

  public void OnPreRender() { }
  public void OnPostRender() {}
}
