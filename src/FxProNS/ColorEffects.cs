/*
 * Holds color-grading settings and copies them into the shared composite material in Init; it has
 * no shader of its own, so ShaderName and the base Mat are null.
 */
using System;
using UnityEngine;

namespace FxProNS
{
  [Serializable]
  public class ColorEffects: EffectBase
  {
    [Range(-1,1)]
    public float DesaturateDarksStrength;
    [Range(0,0.8f)]
    public float DesaturateFarObjsStrength;

    /// <summary>
    /// Hides EffectBase.Enabled; FxPro reads this field to set the COLOR_EFFECTS keyword and to
    /// request a depth texture, while Init writes the values regardless.
    /// </summary>
    public bool Enabled = true;

    [Range(0, 1)]
    public float SCurveIntensity = 0.5f;
    public Color CloseTint = new Color(1.0f, 0.5f, 0.0f, 0.5f);
    public Color FarTint = new Color(0.0f, 0.0f, 1.0f, 0.5f);

    public Color FogTint = Color.white;

    [Range(0,1)]
    public float FogStrength = 0.5f;

    [Range(0, 3)]
    public float Saturation = 1.0f;
    [Range(0, 1)]
    public float Vibrance = 0.5f;

    protected override string ShaderName
    {
      get { return null; }
    }

    public void Init(Material fxProMat)
    {
      fxProMat.SetColor("_CloseTint", CloseTint);
      fxProMat.SetColor("_FarTint", FarTint);
      fxProMat.SetFloat("_SaturateDarksStrength", DesaturateDarksStrength);
      fxProMat.SetFloat("_DesaturateFarObjsStrength", DesaturateFarObjsStrength);

      fxProMat.SetColor("_FogTint", FogTint);
      fxProMat.SetFloat("_FogStrength", FogStrength);
      fxProMat.SetFloat("_SCurveIntensity", SCurveIntensity);
      fxProMat.SetFloat("_Saturation", Saturation);
      fxProMat.SetFloat("_Vibrance", Vibrance);
    }
  }
}
