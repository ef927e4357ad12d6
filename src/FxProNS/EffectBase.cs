/*
 * Base for effects: creates a hidden material from ShaderName on first use, or has no material
 * when ShaderName is null. Dispose destroys it, and a later Mat access creates it again.
 */
using UnityEngine;

namespace FxProNS
{
  public abstract class EffectBase: System.IDisposable
  {
    protected Material _mat;

    public bool Enabled { get; set; }

    protected abstract string ShaderName { get; }

    protected Material Mat
    {
      get
      {
        if (ShaderName == null)
          return null;

        if (_mat == null)
        {
          var shader = Shader.Find(ShaderName);
          // A missing shader logs an error and leaves _mat null, so the lookup runs again on the
          // next access.
          if (shader == null)
          {
            Debug.LogErrorFormat("Shader '{0}' not found.", ShaderName);
            return null;
          }
          _mat = new Material(shader) {hideFlags = HideFlags.HideAndDontSave};
        }
        return _mat;
      }
    }

    public virtual void Dispose()
    {
      if (null != Mat)
        Object.DestroyImmediate(Mat);
    }
  }
}
