using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace FxProNS
{
  public static class Utils
  {
    /// <summary>
    /// True when a script on the camera other than one of the given type renders an image effect.
    /// </summary>
    public static bool HasImageEffects(Camera camera, Type except)
    {
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      return camera.GetComponents<MonoBehaviour>()
        .Any(b => !except.IsInstanceOfType(b) && b.GetType().GetMethod("OnRenderImage", flags) != null);
    }

    /// <summary>
    /// Makes the camera render a depth texture, keeping any other texture modes it has.
    /// </summary>
    public static void EnableDepthTexture(Camera camera)
    {
      camera.depthTextureMode |= DepthTextureMode.Depth;
    }

    public static bool IsScriptAttachedAndEnabled(Camera camera, string scriptName)
    {
      return camera.GetComponents<MonoBehaviour>().Any(b => b.GetType().Name == scriptName && b.enabled);
    }
  }
}
