/*
 * Wraps the color grading shader, loaded once and set to its first technique, and reports itself
 * enabled only while Weight is above zero. Prepare copies the current Weight and ColorGradeTexture
 * into the effect's parameters, so changes to those properties reach the shader only at the next
 * Prepare call.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Reus.View.PostProcessors
{
    class ColorGradingPostProcessor : IPostProcessor
    {
        Effect effect;

        EffectParameter weightParam;
        EffectParameter colorGraderParam;

        public ColorGradingPostProcessor(ContentManager contentManager)
        {
            effect = contentManager.Load<Effect>("Effects/PostProcessing/ColorGrading");

            weightParam = effect.Parameters["Weight"];
            colorGraderParam = effect.Parameters["ColorGrader"];

            effect.CurrentTechnique = effect.Techniques[0];
        }

        public Effect Effect { get { return effect; } }

        public Texture2D ColorGradeTexture { get; set; }

        public float Weight { get; set; }
        public bool Enabled
        {
            get { return Weight > 0.0f; }
        }

        public void Prepare(Texture2D texture)
        {
            weightParam.SetValue(Weight);
            colorGraderParam.SetValue(ColorGradeTexture);
        }
    }
}
