using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex;
using QuaviBex.Graphics;

namespace Reus.View
{
    /// <summary>
    /// Handles the application of Color Grading shaders.
    /// Default color grading shader is applied by this class.
    /// </summary>
    class ColorGradingManager
    {
        GraphicsDevice graphicsDevice;
        ContentManager contentManager;
        SpriteBatch spriteBatch;

        Effect colorGradingEffect;
        public Texture2D ColorGradingTexture { get; set; }

        public bool Enabled { get; set; }

        public ColorGradingManager(GraphicsDevice graphicsDevice,  ContentManager contentManager)
        {
            Enabled = true;
            this.graphicsDevice = graphicsDevice;
            this.contentManager = contentManager;
            spriteBatch = Singleton<GlobalSpriteBatch>.Instance.SpriteBatch;

            // loads default color grading
            colorGradingEffect = contentManager.Load<Effect>("Effects/PostProcessing/ColorGrading");
            ColorGradingTexture = contentManager.Load<Texture2D>("Textures/Color Grading/inverted");
        }

        /// <summary>
        /// Applies the color grading in the given texture into target, using loaded color grading shader
        /// </summary>
        /// <param name="currentTarget">Texture on which color grading is applied</param>
        /// <param name="actualTarget">Target on which color grading is first set</param>
        /// <returns>True if the color grading was applied.</returns>
        public bool Apply(Texture2D currentTarget, RenderTarget2D actualTarget)
        {
            if (!Enabled)
                return false;

            // The grading lookup goes in sampler slot 1, because SpriteBatch puts the source
            // texture in slot 0.
            graphicsDevice.Textures[1] = ColorGradingTexture;
            graphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;

            // Leaves actualTarget bound afterwards; the caller must reset the render target.
            graphicsDevice.SetRenderTarget(actualTarget);
            // Immediate mode applies the effect and the slot 1 state to this draw; Opaque replaces
            // the target's pixels.
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.Opaque,SamplerState.LinearClamp, DepthStencilState.None,
                RasterizerState.CullNone, colorGradingEffect);

            spriteBatch.Draw(currentTarget, Vector2.Zero, Color.White);
            spriteBatch.End();

            return true;
        }
    }
}
