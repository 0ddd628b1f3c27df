/*
 * Blurs a render target into another in two passes: first horizontally into a private intermediate
 * target, then vertically into the destination, using one shader effect loaded at construction.
 * Apply builds a BlurKernel from the source size. The kernel supplies the shared tap weights and
 * per-axis texture-coordinate offsets. Apply also makes sure the intermediate target matches the
 * destination's size and format before drawing. Both passes draw through the global sprite batch
 * with the effect attached, changing only the offsets between them.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex;

namespace Reus.View.FX
{
    internal class Blur
    {
        readonly GraphicsDevice device;
        readonly SpriteBatch spriteBatch;

        Effect effect;
        EffectTechnique blurTechnique;
        EffectParameter offsetParam;
        EffectParameter weightParam;
        EffectParameter invTotalWeightParam;

        RenderTarget2D intermediateTarget;

        public Blur(GraphicsDevice device, ContentManager contentManager)
        {
            this.device = device;
            // The sprite batch is shared through a global singleton, so Apply must not run while
            // another Begin on that same batch is still open.
            spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;

            effect = contentManager.Load<Effect>("Effects/Blur");
            blurTechnique = effect.Techniques["BlurTechnique"];
            offsetParam = effect.Parameters["BlurOffset"];
            weightParam = effect.Parameters["BlurWeight"];
            invTotalWeightParam = effect.Parameters["InvTotalWeight"];
        }

        public void Apply(RenderTarget2D source, RenderTarget2D target)
        {
            // The kernel is rebuilt on every call from the source dimensions, and both passes use
            // these offsets, so they are scaled to the source texel size.
            var kernel = new BlurKernel(source.Width, source.Height);
            
            // Must run before pass 1 renders into intermediateTarget, because it may dispose and
            // replace that target.
            ValidateIntermediateTexture(target);

            effect.CurrentTechnique = blurTechnique;
            weightParam.SetValue(kernel.Weights);

            //
            // 1. Apply horizontal blurring
            //
            {
                device.SetRenderTarget(intermediateTarget);

                offsetParam.SetValue(kernel.HorizontalOffsets);

                // With Immediate sort mode the effect and the offsets set just above are in force
                // for this single draw.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                spriteBatch.Draw(source, new Rectangle(-1, -1, 2, 2), Color.White);
                spriteBatch.End();
            }

            //
            // 2. Apply vertical blurring
            //
            {
                // Pass 2 reads the horizontally blurred intermediate result, so it has to come
                // after pass 1; the device is left bound to target when Apply returns.
                device.SetRenderTarget(target);

                offsetParam.SetValue(kernel.VerticalOffsets);

                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone, effect);
                spriteBatch.Draw(intermediateTarget, new Rectangle(-1, -1, 2, 2), Color.White);
                spriteBatch.End();
            }
        }

        void ValidateIntermediateTexture(RenderTarget2D target)
        {
            // Recreates the intermediate target when it is missing or when target's format, width
            // or height differ, so repeated calls with same-sized targets reuse it.
            if (intermediateTarget == null
                || intermediateTarget.Format != target.Format
                || intermediateTarget.Width != target.Width || intermediateTarget.Height != target.Height)
            {
                // Releases the old target's GPU resource before it is replaced.
                if (intermediateTarget != null) intermediateTarget.Dispose();
                intermediateTarget = new RenderTarget2D(device, target.Width, target.Height, false, target.Format, DepthFormat.None);
            }
        }
    }

    /// <summary>
    /// Precomputes a small symmetric blur kernel for one axis, merging pairs of neighbouring taps
    /// into single linearly filtered samples.
    /// </summary>
    internal class BlurKernel
    {
        public Vector2[] HorizontalOffsets { get; private set; }
        public Vector2[] VerticalOffsets { get; private set; }

        public float[] Weights { get; private set; }

        public BlurKernel(int sourceWidth, int sourceHeight)
        {
            //
            // Calculate weights
            //
            float[] weights;
            float[] offsets;

            {
                float tu = 1.0f / sourceWidth;
                float tv = 1.0f / sourceHeight;

                //
                // Apply bilinear phase optimization
                //
                var uncompressedOffsets = new[] { 0.0f, 1.0f, 2.0f };
                var uncompressedWeights = new[] { 6.0f, 4f, 1f };

                // Base taps are 6, 4 and 1 at 0, 1 and 2 texels; dividing by 11 plus 5 (the
                // non-center taps counted a second time) gives 0.375, 0.25 and 0.0625, so the
                // center plus twice each side tap sums to 1.
                var invTotalWeights = 1.0f / (uncompressedWeights.Sum() + uncompressedWeights.Skip(1).Sum());
                uncompressedWeights = uncompressedWeights.Select(w => w * invTotalWeights).ToArray();

                // Three taps give ceil(3 / 2) = 2 samples: the center alone and one merged pair.
                uint nWeights = (uint)System.Math.Ceiling(uncompressedOffsets.Length / 2.0f);
                weights = new float[nWeights];
                offsets = new float[nWeights];

                weights[0] = uncompressedWeights[0];
                offsets[0] = uncompressedOffsets[0];
                for (uint i = 1; i < nWeights; i++)
                {
                    int idx1 = (int)i * 2 - 1;
                    int idx2 = idx1 + 1;

                    weights[i] = uncompressedWeights[idx1] + uncompressedWeights[idx2];
                    // Merging taps 1 and 2 gives weight 0.25 + 0.0625 = 0.3125 at (1 × 0.25 + 2 ×
                    // 0.0625) / 0.3125 = 1.2 texels, where linear filtering blends the two texels
                    // 0.8 : 0.2, the same 4 : 1 ratio as the original weights.
                    offsets[i] = (uncompressedOffsets[idx1] * uncompressedWeights[idx1] + uncompressedOffsets[idx2] * uncompressedWeights[idx2]) / weights[i];
                }
            }

            //
            // Precalculate texture offsets
            //
            HorizontalOffsets = new Vector2[offsets.Length];
            VerticalOffsets = new Vector2[offsets.Length];
            for (int i = 0; i < offsets.Length; i++)
            {
                // Offsets become texture coordinates: for a 640-pixel-wide source, 1.2 texels is
                // 1.2 / 640 = 0.001875 along the blur axis, with a half-texel offset on the other
                // axis.
                HorizontalOffsets[i] = new Vector2(offsets[i] / (float)sourceWidth * 1.0f, 0.5f / (float)sourceHeight);
                VerticalOffsets[i] = new Vector2(0.5f / (float)sourceWidth, offsets[i] / (float)sourceHeight * 1.0f);
            }

            Weights = weights;
        }
    }
}
