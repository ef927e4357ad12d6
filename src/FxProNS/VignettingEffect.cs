/*
 * Vignetting: Init enables VIGNETTING and writes Intensity into the shared composite material, or
 * disables the keyword and writes nothing when Intensity is below 0.001.
 */
using System;
using UnityEngine;

namespace FxProNS
{
  [Serializable]
  public class VignettingEffect: EffectBase
  {
    [Range(0, 1)]
    public float Intensity = 0.5f;
    private Material _fxProMat;

    protected override string ShaderName
    {
      get { return null; }
    }

    public void Init(Material fxProMat)
    {
      _fxProMat = fxProMat;

      if (Intensity < 0.001f)
      {
        _fxProMat.DisableKeyword("VIGNETTING");
        return;
      }

      _fxProMat.EnableKeyword("VIGNETTING");
      _fxProMat.SetFloat("_VignettingIntensity", Intensity);
    }
  }
}
