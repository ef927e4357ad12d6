using UnityEngine;

namespace FxProNS
{
  /// <summary>
  /// A script on the FxPro camera that processes the camera image before the FxPro chain runs on
  /// its output.
  /// </summary>
  public interface IFxProSuplement
  {
    bool enabled { get; }

    void OnFXProEnabled();

    void OnFXProDisabled();

    void OnRenderImageExternal(RenderTexture source, RenderTexture destination);
  }
}
