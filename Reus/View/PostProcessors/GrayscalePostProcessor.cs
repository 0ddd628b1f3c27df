/*
 * Applies a weighted grayscale post-processing effect. The constructor loads the effect, caches
 * its two parameters and selects its first technique. Prepare must run before each use, to push
 * the current animated weight and the source texture's texel size into the effect.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Animation;

namespace Reus.View.PostProcessors
{
    internal class GrayscalePostProcessor : IPostProcessor
    {
        private Effect effect;

        private readonly AnimationProperty<float> weight = new AnimationProperty<float>(0.0f);

        private EffectParameter weightParam;
        private EffectParameter invScreenSizeParam;

        public Effect Effect
        {
            get { return this.effect; }
        }

        public AnimationProperty<float> Weight
        {
            get { return this.weight; }
        }

        /// <summary>
        /// A weight of zero reports the pass as disabled, so animating the weight back to 0
        /// switches it off.
        /// </summary>
        public bool Enabled
        {
            get { return this.weight.Value > 0.0f; }
        }

        public GrayscalePostProcessor(ContentManager contentManager)
        {
            this.effect = contentManager.Load<Effect>("Effects/PostProcessing/WeightedGrayscale");

            this.weightParam = this.effect.Parameters["Weight"];
            this.invScreenSizeParam = this.effect.Parameters["InvScreenSize"];

            this.effect.CurrentTechnique = this.effect.Techniques[0];
        }

        public void Prepare(Texture2D texture)
        {
            this.weightParam.SetValue(this.Weight.Value);
            // Texel size is the reciprocal of each dimension; for example, a 1280x720 texture
            // gives about (0.00078, 0.00139).
            this.invScreenSizeParam.SetValue(new Vector2(1.0f / texture.Width, 1.0f / texture.Height));
        }
    }
}
