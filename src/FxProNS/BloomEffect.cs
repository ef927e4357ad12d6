using System;
using UnityEngine;
using ZebraFramework;

namespace FxProNS
{
    /// <summary>
    /// Bloom effect makes bright areas of the image glow.
    /// </summary>
    /// <remarks>
    /// This effect uses blur to spread bright areas of image to their neighbourhood.
    /// </remarks>
    [Serializable]
    public class BloomEffect : EffectBase
    {
        /// <summary>
        /// Enabled and the Sharpness fallback share this threshold. A Strength below it turns bloom
        /// off.
        /// </summary>
        public const float StrengthToEnable = 0.001f;

        private const int BloomCompositePass = 0; // The 1st pass of the shader to perform Bloom post process.

        /// <summary>
        /// Bloom tint.
        /// </summary>
        public Color Tint = Color.white;

        /// <summary>
        /// Bloom strength from 0 to 5. Values larger than 0.001 enable the effect.
        /// </summary>
        /// <remarks>
        /// This value is not pixel intencity mulitplier, it's recalculated and Strength value of 1 doesn't really mean a multiplication of 1. It was made like this for user friendliness.
        /// </remarks>
        [Range(0f, 5f)]
        public float Strength = 1.5f;

        /// <summary>
        /// Sharpness (0..5, default = 0). When not set, Strength is used instead.
        /// </summary>
        [Range(0f, 5f)] 
        public float Sharpness;

        private BlurEffect _blurEffect;

        private EffectsQuality _quality; // effective quality for this effect

        private int _bloomSamples;
        private int _bloomBlurRadius;

        public bool Enabled {
            get {
                return Strength >= BloomEffect.StrengthToEnable;
            }
        }

        protected override string ShaderName {
            get {
                return "Hidden/FxPro/Bloom";
            }
        }

        /// <summary>
        /// When bloom is disabled this returns early, leaving the material, sample count and blur
        /// effect unset. Render also returns null in that state.
        /// </summary>
        public void Init(EffectsQuality quality)
        {
            if (!Enabled)
                return;

            _quality = quality;

            // setup parameters for the material
            InitMaterialParameters(Mat);

            // setup the quality
            _bloomSamples = GetBloomSamplesCount(_quality);
            InitMaterialBloomSampleKeywords(Mat, _bloomSamples, MaxSampleKeywords);
            _bloomBlurRadius = GetBloomBlurRadius(_quality);

            // create an instance of Blur Effect class
            _blurEffect = new BlurEffect(BlurFilterMode.Gaussian, _bloomBlurRadius); // Bloom is always using gaussian
        }

        private void InitMaterialParameters(Material mat)
        {
            // Sharpness falls back to Strength when it is not set
            var bloomSharpnessMul = 1f + (Sharpness >= StrengthToEnable ? Sharpness : Strength);
            // For example, Strength 1.5 with Sharpness 0 gives sharpness 2.5 and intensity e^1.5 -
            // 1 ≈ 3.48. Strength 0 gives intensity 0.
            var bloomIntensityMul = Mathf.Exp(Strength) - 1;
            
            mat.SetFloat("_BloomSharpness", bloomSharpnessMul);
            mat.SetFloat("_BloomIntensity", bloomIntensityMul);
            mat.SetColor("_BloomTint", Tint);
        }

        private const int MaxSampleKeywords = 3;
        /// <summary>
        /// Every BLOOM_SAMPLES_1 to BLOOM_SAMPLES_maxSamples keyword is cleared first, so exactly
        /// one sample variant stays enabled. samples must lie in 1..maxSamples.
        /// </summary>
        private static void InitMaterialBloomSampleKeywords(Material mat, int samples, int maxSamples)
        {
            // enable or disable shader keywords for bloom samples
            for (int i = 1; i <= maxSamples; i++)
            {
                mat.DisableKeyword("BLOOM_SAMPLES_" + i);
            }
            mat.EnableKeyword("BLOOM_SAMPLES_" + samples);
        }



        /// <summary>
        /// Both radii are among the Gaussian radii that BlurEffect has keywords for (1, 3, 5, 11).
        /// </summary>
        private static int GetBloomBlurRadius(EffectsQuality quality)
        {
            switch (quality)
            {
                case EffectsQuality.Fast:
                    return 3;
                default:
                    return 5;
            }
        }

        /// <summary>
        /// Fast uses a single downsample-and-blur level and every other quality uses three, within
        /// the three BLOOM_SAMPLES keywords.
        /// </summary>
        private static int GetBloomSamplesCount(EffectsQuality quality)
        {
            return quality == EffectsQuality.Fast ? 1 : 3;
        }

        private void RenderBloomTexture(RenderTexture source, RenderTexture dest)
        {
            var texToBlur = source;

            // downsample & blur the source texture
            // using as many samples as needed for the downsampled bloom texture
            for (int i = 1; i <= _bloomSamples; i++)
            {
                // downsample
                var ds = RenderTextureHelper.Downsample(texToBlur, 2.0f);

                // blur the downsampled texture
                var blurredTexture = _blurEffect.Blur(ds);

                // Each level is downsampled from the previous blurred level rather than from the
                // source. The levels are bound as _DsTex1 up to _DsTex3.
                texToBlur = blurredTexture;

                Mat.SetTexture("_DsTex"+i, texToBlur);
            }

            // render the compositing pass over source
            Graphics.Blit(null, dest, Mat, BloomCompositePass);

            // The composite pass reads the _DsTex levels through the material, so this release
            // must come after the Blit.
            RenderTextureManager.ReleaseRenderTexture(texToBlur);
        }

        /// <summary>
        /// This returns null when bloom is disabled. Otherwise it returns a texture requested from
        /// RenderTextureManager with the input's parameters.
        /// </summary>
        public RenderTexture Render(RenderTexture srcDownsampled)
        {
            if (!Enabled)
                return null;

            var resultTexture = RenderTextureManager.RequestRenderTextureWithParamsFrom(srcDownsampled);
            RenderBloomTexture(srcDownsampled, resultTexture);
            return resultTexture;
        }
    }

}
