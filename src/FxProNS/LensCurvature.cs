/*
 * Barrel-distortion settings: Init derives a power of Power + 1 and two zoom factors, each the
 * reciprocal of where the corner (1, 1) lands after the transform, one exact and one approximated.
 * It writes all three into the shared composite material.
 */
using System;
using UnityEngine;

namespace FxProNS
{
  /// <summary>
  /// Manages the LensCurvature post effect
  /// </summary>
  [Serializable]
  public class LensCurvature: EffectBase
  {
    private Camera _effectCamera;

    [Range(0, 1)]
    public float Power = 0.1f;
    /// <summary>
    /// Ranges from 1 to 2: Power 0.1 gives 1.1.
    /// </summary>
    private float RealPower { get { return Power + 1; }}

    public bool Enabled
    {
      get { return Power > 0.001f; }
    }

    protected override string ShaderName
    {
      get { return null; }
    }

    public void Init(Camera effectCamera, Material fxProMat)
    {
      if(!Enabled)
        return;
      // Set only when enabled; ApplyBarrelTransform reads it and is reached only from this Init.
      _effectCamera = effectCamera;

      fxProMat.SetFloat("_LensCurvatureBarrelPower", RealPower);
      fxProMat.SetFloat("_LensCurvatureZoomPrecise", LensCurvatureZoom(true));
      fxProMat.SetFloat("_LensCurvatureZoomNonPrecise", LensCurvatureZoom(false));
    }

    private float LensCurvatureZoom(bool precise)
    {
      var distortedCorner = ApplyBarrelTransform(new Vector2(1, 1), RealPower, precise);
      return 1.0f / distortedCorner.x;
    }

    Vector2 ApplyBarrelTransform(Vector2 uv, float barrelPower, bool precise)
    {
      // Maps uv from 0..1 to -1..1 and stretches x by twice the aspect so the radius is measured
      // with that stretch.
      uv = uv * 2.0f - Vector2.one;
      uv.x *= _effectCamera.aspect * 2f;

      var theta = Mathf.Atan2(uv.y, uv.x);
      var radius = uv.magnitude;

      if (precise)
        radius = Mathf.Pow(radius, barrelPower);
      else
      {
        // Eased weight m = 1 - (1 - t)^2 blends radius toward radius^2: power 1.5 gives t 0.5 and
        // m 0.75.
        var m = Mathf.Clamp01(barrelPower - 1.0f);
        // linearization
        m = 1.0f - m;
        m *= m;
        m = 1.0f - m;
        radius = Mathf.Lerp(radius, radius * radius, m);
      }

      uv.x = radius * Mathf.Cos(theta);
      uv.y = radius * Mathf.Sin(theta);

      uv.x /= _effectCamera.aspect * 2f;
      return 0.5f * (uv + Vector2.one);
    }
  }
}
