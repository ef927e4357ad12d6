using System.Collections.Generic;
using UnityEngine;

namespace FxProNS
{
  /// <summary>
  /// Hands out temporary render textures and keeps track of them, so the effect chain can give
  /// back every texture of a frame at once.
  /// </summary>
  public static class RenderTextureManager
  {
    private static List<RenderTexture> _requested = new List<RenderTexture>();

    /// <summary>
    /// A temporary texture with the size, depth and format of the given one.
    /// </summary>
    public static RenderTexture RequestRenderTextureWithParamsFrom(RenderTexture source)
    {
      return RequestRenderTexture(source.width, source.height, source.depth, source.format);
    }

    public static RenderTexture RequestRenderTexture(int width, int height, int depth, RenderTextureFormat format)
    {
      var texture = RenderTexture.GetTemporary(width, height, depth, format);
      _requested.Add(texture);
      return texture;
    }

    /// <summary>
    /// Gives one texture back; a texture already given back is ignored.
    /// </summary>
    public static void ReleaseRenderTexture(RenderTexture texture)
    {
      if (_requested.Remove(texture))
        RenderTexture.ReleaseTemporary(texture);
    }

    public static void ReleaseAllRenderTextures()
    {
      foreach (var texture in _requested)
        RenderTexture.ReleaseTemporary(texture);
      _requested.Clear();
    }
  }
}
