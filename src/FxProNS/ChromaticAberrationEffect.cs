/*
 * Sets up and applies a chromatic aberration shader pass. Init must run first: it stores the
 * quality and writes the strength and hue count into the material. ApplyEffect then blits the
 * input through that material into a render texture requested with the input's parameters. It
 * returns null when Strength is at or below 0.001.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace FxProNS
{
    /// <summary>
    /// Produces colour distortion around the edges of the image.
    /// </summary>
    [Serializable]
    public class ChromaticAberrationEffect : EffectBase
    {
        private EffectsQuality _quality; // effective quality for this effect

        protected override string ShaderName {
            get { return "Hidden/FxPro/ChromaticAberration"; }
        }

        /// <summary>
        /// True when strength is above zero.
        /// </summary>
        public bool Enabled {
            get { return Strength > 0.001f; }
        }
        
        public bool RenderHighQuality {
            get {
                return _quality == EffectsQuality.High || _quality == EffectsQuality.Normal;
            }
        }

        /// <summary>
        /// Strength of chromatic aberration from 0 to 1.
        /// </summary>
        [Range(0f, 1f)]
        public float Strength = 0.5f;

        public void Init(EffectsQuality quality)
        {
            _quality = quality;

            // effect strength
            float actualStrength = (Strength * 50f);

            // doubled for high or normal quality
            if (RenderHighQuality)
                actualStrength /= 0.5f;

            // With the default Strength of 0.5, the value written is 25, or 50 at High or Normal
            // quality.
            Mat.SetFloat("_ChromaticAberrationStrength", actualStrength);
            Mat.SetInt("_ChromaticAberrationHues", EffectHues);
        }

        private int EffectHues {
            get {
                // Any quality not matched below keeps 25 hues.
                var result = 25;
                switch (_quality) {
                    case EffectsQuality.High:
                        result = 10;
                        break;
                    case EffectsQuality.Normal:
                        result = 5;
                        break;
                    case EffectsQuality.Fast:
                        result = 3;
                        break;
                }
                return result;
            }
        }

        public RenderTexture ApplyEffect(RenderTexture input)
        {
            if (!Enabled)
            {
                return null;
            }
            
            // This texture is not released here, so releasing it is left to the caller.
            var aberrated = RenderTextureManager.RequestRenderTextureWithParamsFrom(input);
            aberrated.filterMode = FilterMode.Bilinear;

            Graphics.Blit(input, aberrated, Mat, 0);

            return aberrated;
        }
    }

}
