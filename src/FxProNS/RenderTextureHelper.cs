using UnityEngine;

namespace FxProNS
{
  public static class RenderTextureHelper
  {
    /// <summary>
    /// Copies the source into a texture from RenderTextureManager that is smaller by the given
    /// factor, for example 1920x1080 by 2 gives 960x540.
    /// </summary>
    public static RenderTexture Downsample(RenderTexture source, float factor)
    {
      var width = Mathf.Max(1, Mathf.RoundToInt(source.width / factor));
      var height = Mathf.Max(1, Mathf.RoundToInt(source.height / factor));
      var result = RenderTextureManager.RequestRenderTexture(width, height, source.depth, source.format);
      result.filterMode = FilterMode.Bilinear;
      Graphics.Blit(source, result);
      return result;
    }
  }
}
