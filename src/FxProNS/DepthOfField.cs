/*
 * Depth of field: each Render computes a focal distance from a target or a smoothed raycast, draws
 * a circle-of-confusion texture with its own shader, optionally blurs it, and then blurs the color
 * input. Init must run first to store the camera and build both blur effects; without a camera,
 * Render logs an error and returns the default tuple. Output textures come from
 * RenderTextureManager and FxPro releases them after compositing. FStop and FStopString turn the
 * aperture into the nearest standard f-number.
 */
using System;
using UnityEngine;
using System.Linq;
using AltaVo;
using AltaVo.Extensions;

namespace FxProNS
{
  [Serializable]
  public class DepthOfField: EffectBase
  {
    public bool Enabled = true;
    public bool BlurCOC = true;
    public bool AutoFocus = true;
    /// <summary>
    /// ~0 sets every bit, so the autofocus ray can hit any layer.
    /// </summary>
    public LayerMask AutoFocusLayerMask = ~0;
    [Range(2, 8)]
    public float AutoFocusSpeed = 5;
    public bool DoubleIntensity;
    [Range(0.0039f, 0.25f)]
    public float Aperture = 0.125f;
    public bool Visualize;
    public bool SyncCameraFOV;
    [Range(2, 200)]
    public float FocalLength = 35;
    public Transform Target;

    private EffectsQuality _quality;
    private Camera _effectCamera;
    private BlurEffect _dofBlurEffect;
    private BlurEffect _cocBlurEffect;
    /// <summary>
    /// Smoothed autofocus distance, kept between frames.
    /// </summary>
    private float _curAutoFocusDist;

    /// <summary>
    /// Pass indices into the DepthOfField shader.
    /// </summary>
    private const int MakeCOCTexturePass = 0;
    private const int VisualizeCOCPass = 1;

    /// <summary>
    /// FStop picks the entry closest to 1 / Aperture: the default 0.125 gives 8.
    /// </summary>
    private readonly float[] _fStops = new[] { 1f, 1.4f, 2f, 2.8f, 4f, 5.6f, 8f, 11f, 16f, 22f, 32f, 45f, 64f, 90f, 128f, 190f, 256f, 360f, 512f };

    protected override string ShaderName { get { return "Hidden/FxPro/DepthOfField";  } }

    public void Init(EffectsQuality quality, Camera effectCamera)
    {
      if (!Enabled)
        return;

      _quality = quality;
      _effectCamera = effectCamera;

      // Both blur effects are built only in Init, so Quality or DoubleIntensity changes need
      // another Init.
      _dofBlurEffect = new BlurEffect(BlurFilterMode.Gaussian, BlurRadius);
      _cocBlurEffect = new BlurEffect(BlurFilterMode.Gaussian, _quality == EffectsQuality.Fast ? 1 : 3);

      if (_effectCamera == null)
      {
        Debug.LogError("_effectCamera == null");
        return;
      }

      // Overwrites the camera's field of view with the value derived from FocalLength.
      if(SyncCameraFOV)
        _effectCamera.fieldOfView = FieldOfView;

    }

    private int BlurRadius
    {
      // Fast gives 3, or 5 with DoubleIntensity; other qualities give 5, or 11. _quality is set in
      // Init just before this is read.
      get { return !DoubleIntensity ? (_quality == EffectsQuality.Fast ? 3 : 5) : (_quality == EffectsQuality.Fast ? 5 : 11);  }
    }

    private void CalculateAndUpdateFocalDist()
    {
      if (_effectCamera == null)
      {
        Debug.LogError("null == _effectCamera");
        return;
      }

      // Autofocus applies when AutoFocus is on or no Target is set; the distance then moves toward
      // the raycast result by Time.deltaTime * AutoFocusSpeed per frame, about 8% of the gap at 60
      // fps with speed 5.
      float focalDist;

      // Are we autofocusing or using the focus target?
      if (!AutoFocus && Target != null)
      {
        // Viewport z is the target's distance along the camera's view direction, in world units.
        Vector3 targetViewportPoint = _effectCamera.WorldToViewportPoint(Target.position);
        focalDist = targetViewportPoint.z;
      }
      else
        focalDist = _curAutoFocusDist = Mathf.Lerp(_curAutoFocusDist, CalculateAutoFocusDist(), Time.deltaTime * AutoFocusSpeed); // Smoother autofocus

      // Compute dof parameters from physical camera parameters:
      var focalLengthInMetres = FocalLength / 1000;
      // Example: FocalLength 35 gives 0.035, and with Aperture 0.125 and focalDist 10 this is
      // 0.004375 / 9.965 / 0.0002, about 2.2.
      float cocScale = focalLengthInMetres * Aperture / (focalDist - focalLengthInMetres) / .0002f;

      Mat.SetFloat("_COCScale", cocScale);
      Mat.SetFloat("_FocalPlaneDist", focalDist);
    }

    private float CalculateAutoFocusDist()
    {
      if (_effectCamera == null)
        return 0;

      RaycastHit hit;
      // The ray runs from the camera along its forward axis with no length limit; on a miss the
      // far clip plane is used.
      var didRayHit = Physics.Raycast(_effectCamera.transform.position, _effectCamera.transform.forward, out hit, float.PositiveInfinity, AutoFocusLayerMask.value);
      return didRayHit ? hit.distance : _effectCamera.farClipPlane;
    }

    private float FieldOfView
    {
      get
      {
        // Result is in degrees. Example: 35 gives 2 * atan(43.3 / 70), about 63.5 degrees.
        float rad = 2 * Mathf.Atan(43.3f / (2 * FocalLength));
        return Mathf.Rad2Deg * rad;
      }
    }

    public float FStop
    {
      get
      {
        return _fStops.OrderBy(x => Mathf.Abs(x - (1f / Aperture))).First();
      }
    }

    public string FStopString
    {
      get
      {
        // Values within 0.01 of a whole number print without a decimal: 8 becomes "f8", and 5.6
        // becomes "f5.6".
        var intFstop =  Math.Abs(FStop - Mathf.Floor(FStop + 0.01f)) < 0.01f;
        if(intFstop)
          return FStop.ToString("'f'0");
        return FStop.ToString("'f'0.0");
      }
    }

    private RenderTexture RenderCOCTexture(RenderTexture src)
    {
      CalculateAndUpdateFocalDist();

      if (_effectCamera == null)
      {
        Debug.LogError("null == _effectCamera");
        return null;
      }

      // Requested every frame before the COC pass, which reads scene depth.
      Utils.EnableDepthTexture(_effectCamera);

      RenderTexture cocTexture;

      // With BlurCOC the unblurred intermediate is released and only the blurred result is
      // returned.
      if (BlurCOC)
      {
        var tempRenderTexture = RenderTextureManager.RequestRenderTextureWithParamsFrom(src);

        Graphics.Blit(src, tempRenderTexture, Mat, MakeCOCTexturePass);

        cocTexture = _cocBlurEffect.Blur(tempRenderTexture, BlurDirection.Bidirectional, 1.0f);

        RenderTextureManager.ReleaseRenderTexture(tempRenderTexture);
      }
      else
      {
        cocTexture = RenderTextureManager.RequestRenderTextureWithParamsFrom(src);

        Graphics.Blit(src, cocTexture, Mat, MakeCOCTexturePass);
      }

      return cocTexture;
    }

    public Tuple2<RenderTexture> Render(RenderTexture src)
    {
      if (!Enabled)
        return Tuple2<RenderTexture>.Default;

      if (_effectCamera == null)
      {
        Debug.LogError("null == _effectCamera");
        return Tuple2<RenderTexture>.Default;
      }
      
      var cocTexture = RenderCOCTexture(src);

      RenderTexture dofBlurred;

      // Fast quality blurs uniformly and ignores the COC texture; other qualities scale the blur
      // by it.
      if (_quality != EffectsQuality.Fast)
        dofBlurred = _dofBlurEffect.BlurUsingStrengthTexture(src, cocTexture, BlurDirection.Bidirectional, 1.0f);
      else
        dofBlurred = _dofBlurEffect.Blur(src, BlurDirection.Bidirectional, 1.0f);

      return AltaVo.Tuple.New2(dofBlurred, cocTexture);
    }

    /// <summary>
    /// Returning true tells FxPro that the COC was drawn to dst and compositing must be skipped.
    /// </summary>
    public bool VisualizeEffect(RenderTexture cocTexture, RenderTexture dst)
    {
      if (!Enabled || !Visualize)
        return false;

      Graphics.Blit(cocTexture, dst, Mat, VisualizeCOCPass);

      return true;
    }
  }
}
