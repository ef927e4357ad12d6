/*
 * Lens dirt: Init writes e^Intensity - 1 (0 gives 0, 2 about 6.39) and enables LENS_DIRT only when
 * a texture is set and Intensity is above zero.
 */
using System;
using UnityEngine;

namespace FxProNS
{
  [Serializable]
  public class LensDirtEffect: EffectBase
  {
    public Texture2D Texture;
    [Range(0, 2)]
    public float Intensity = 1.0f;

    private Material _fxProMat;

    protected override string ShaderName
    {
      get { return null; }
    }

    public void Init(Material fxProMat)
    {
      _fxProMat = fxProMat;

      _fxProMat.SetFloat("_DirtIntensity", Mathf.Exp(Intensity) - 1);

      if (null == Texture || Intensity <= 0.0f)
        _fxProMat.DisableKeyword("LENS_DIRT");
      else
      {
        _fxProMat.SetTexture("_LensDirtTex", Texture);
        _fxProMat.EnableKeyword("LENS_DIRT");
      }
    }
  }
}
