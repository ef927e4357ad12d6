/*
 * Film grain: Init keeps the shared composite material, writes intensity and tiling, and loads up
 * to four grain textures from Resources. FxPro calls Update once per rendered frame to pick a
 * random texture and a random channel mask, so the grain changes every frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FxProNS
{
  [Serializable]
  public class FilmGrainEffect: EffectBase
  {
    [Range(0,1)]
    public float Intensity = 0.5f;

    [Range(1, 10)]
    public float Tiling = 4;

    private List<Texture2D> _textures;
    private Material _fxProMat;

    protected override string ShaderName
    {
      get { return null; }
    }

    /// <summary>
    /// Hides EffectBase.Enabled and is derived from Intensity; FxPro uses it for the FILM_GRAIN
    /// keyword.
    /// </summary>
    public bool Enabled
    {
      get { return Intensity >= 0.001f; }
    }

    public void Init(Material fxProMat)
    {
      _fxProMat = fxProMat;

      if (!Enabled)
        return;

      _fxProMat.SetFloat("_FilmGrainIntensity", Intensity);
      _fxProMat.SetFloat("_FilmGrainTiling", Tiling);

      LoadTextures();
    }

    private void LoadTextures()
    {
      // Textures that fail to load are skipped, so the list can hold fewer than four.
      _textures = new List<Texture2D>();

      for (int i = 1; i <= 4; i++)
      {
        string texName = "filmgrain_0" + i;
        var tex = Resources.Load(texName) as Texture2D;
        if (null == tex)
        {
          Debug.LogError("Unable to load film grain texture '" + texName + "'");
          continue;
        }
        _textures.Add(tex);
      }
    }

    public void Update()
    {
      if (!Enabled)
        return;

      if (_textures == null || _textures.Count <= 0)
      {
        Debug.LogError("Film grain textures not loaded.");
        return;
      }

      // Integer Random.Range excludes its upper bound, so curTex is 0, 1, 2 or 3.
      var curTex = UnityEngine.Random.Range(0, 4);

      // Reached only when some textures failed to load; the material then keeps the previous
      // frame's texture.
      if (curTex >= _textures.Count)
      {
        Debug.LogErrorFormat("curTex >= _textures.Count: {0} >= {1}", curTex, _textures.Count);
        return;
      }

      _fxProMat.SetTexture("_FilmGrainTex", _textures[curTex]);

      // Chooses one of four single-channel masks: 2 gives (0, 0, 1, 0).
      var channel = UnityEngine.Random.Range(0, 4);

      switch(channel)
      {
        case 0:
          _fxProMat.SetVector("_FilmGrainChannel", new Vector4(1, 0, 0, 0));
          break;
        case 1:
          _fxProMat.SetVector("_FilmGrainChannel", new Vector4(0, 1, 0, 0));
          break;
        case 2:
          _fxProMat.SetVector("_FilmGrainChannel", new Vector4(0, 0, 1, 0));
          break;
        case 3:
          _fxProMat.SetVector("_FilmGrainChannel", new Vector4(0, 0, 0, 1));
          break;
      }
    }
  }
}
