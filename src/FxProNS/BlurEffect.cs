using UnityEngine;
using ZebraFramework;

namespace FxProNS
{
    /// <summary>
    /// Used for blurring textures.
    /// </summary>
    public class BlurEffect : EffectBase
    {
        private const int NormalBlurPass = 0; // The 1st pass of the shader to perform separable convolution blur.
        private const int StrengthTextureBlurPass = 1; // The 2nd pass of the shader to perform separable convolution blur using strength texture.

        /// <summary>
        /// Radius and kernel keywords are fixed at construction. Later Blur calls only change the
        /// offsets and the strength texture.
        /// </summary>
        public BlurEffect(BlurFilterMode filterMode, int blurRadius)
        {
            InitBlurMaterial(Mat, filterMode, blurRadius);
        }

        protected override string ShaderName {
            get {
                return "Hidden/FxPro/SeparableBlur";
            }
        }

        /// <summary>
        /// Performs a blur controlled by a strength texture.
        /// </summary>
        /// <param name="src"></param>
        /// <param name="blurStrengthTexture">texture that holds a black to white representation of where the blur is to occur</param>
        /// <param name="blurDirection">Blur direction; Bidirectional blurs horizontally and then vertically.</param>
        /// <param name="spread">Multiplier for the blur sample offsets.</param>
        /// <returns>The blurred texture.</returns>
        public RenderTexture BlurUsingStrengthTexture(RenderTexture src, RenderTexture blurStrengthTexture,
            BlurDirection blurDirection = BlurDirection.Bidirectional, float spread = 1)
        {
            // set blur strength texture
            Mat.SetTexture("_BlurStrengthTex", blurStrengthTexture); 
            // The strength texture remains bound on the material after this call returns.
            return Blur(src, StrengthTextureBlurPass, blurDirection, spread);
        }

        public RenderTexture Blur(RenderTexture src, BlurDirection blurDirection = BlurDirection.Bidirectional,
            float spread = 1f)
        {
            return Blur(src, NormalBlurPass, blurDirection, spread);
        }


        /// <summary>
        /// Both buffers are requested with src's parameters. tempBuffer is released on every path
        /// and tempBuffer2 is returned, so the caller receives one texture; src is not released
        /// here.
        /// </summary>
        private RenderTexture Blur(RenderTexture src, int blurPass, 
            BlurDirection blurDirection = BlurDirection.Bidirectional, float spread = 1f)
        {
            var tempBuffer = RenderTextureManager.RequestRenderTextureWithParamsFrom(src);
            var tempBuffer2 = RenderTextureManager.RequestRenderTextureWithParamsFrom(src);


            var renderHorizontaly = blurDirection == BlurDirection.Bidirectional ||
                                    blurDirection == BlurDirection.Horizontal;
            var renderVerticaly = blurDirection == BlurDirection.Bidirectional ||
                                  blurDirection == BlurDirection.Vertical;

            var sourceTexture = src;


            if (renderHorizontaly)
            {
                // first we render blur in the horizontal direction
                sourceTexture.filterMode = FilterMode.Bilinear;
                // The offset scales with spread, so a spread of 2 gives (2, 0, 0, 0).
                Mat.SetVector("_SeparableBlurOffsets", new Vector4(1f, 0, 0, 0) * spread); // offset is only in the X component
                var dest = tempBuffer;

                // A horizontal-only blur writes straight into tempBuffer2, so every path returns
                // the same buffer.
                bool blurredOnce = blurDirection == BlurDirection.Horizontal;
                if (blurredOnce)
                {
                    dest = tempBuffer2;
                }

                
                Graphics.Blit(sourceTexture, dest, Mat, blurPass);

                // that's it, just the horizontal pass
                if (blurredOnce)
                {
                    RenderTextureManager.ReleaseRenderTexture(tempBuffer);
                    return tempBuffer2;
                }

                // hold on to the first pass render texture so it can released afterwards
                sourceTexture = tempBuffer;
            } 

            // For Bidirectional this reads the horizontal result from tempBuffer; for Vertical it
            // reads src directly.
            if (renderVerticaly)
            {
                sourceTexture.filterMode = FilterMode.Bilinear;

                // second pass renders vertical blur
                Mat.SetVector("_SeparableBlurOffsets", new Vector4(0, 1f, 0, 0) * spread); // offset is only in the Y component

                Graphics.Blit(sourceTexture, tempBuffer2, Mat, blurPass);
            }


            RenderTextureManager.ReleaseRenderTexture(tempBuffer);

            return tempBuffer2;
        }

        /// <summary>
        /// Both radius settings are written whatever the mode, so either kernel keyword finds its
        /// radius already set.
        /// </summary>
        private static void InitBlurMaterial(Material mat, BlurFilterMode filterMode, int radius)
        {
            // blur radius can only take predefined values which all have separate shader keywords to be switched on and off
            SetBlurRadiusGaussian(mat, radius);
            SetBlurRadiusBox(mat, radius);

            // Exactly one of GAUSSIAN_KERNEL and BOX_KERNEL ends up enabled.
            mat.EnableKeyword(filterMode == BlurFilterMode.Gaussian ? "GAUSSIAN_KERNEL" : "BOX_KERNEL");
            mat.DisableKeyword(filterMode == BlurFilterMode.Gaussian ? "BOX_KERNEL" : "GAUSSIAN_KERNEL");
        }

        private static void SetBlurRadiusGaussian(Material mat, int radius)
        {
            var allowedValues = new[] { 1, 3, 5, 11 };
            // The radius snaps to the nearest value that has a shader keyword, for example 7
            // becomes 5 and 9 becomes 11.
            radius = allowedValues.ClosestTo(radius);

            // All radius keywords are disabled first, so only one variant is active.
            foreach (var v in allowedValues) mat.DisableKeyword("BLUR_RADIUS_" + v);
            mat.EnableKeyword("BLUR_RADIUS_" + radius);
        }

        private static void SetBlurRadiusBox(Material mat, int radius)
        {
            // The box kernel takes the radius as a float uniform, so it is not snapped.
            mat.SetFloat("_BoxBlurRadius", radius);
        }
    }
}
