/*
 * Extends the skeleton component with a shared gradient texture and a swappable sprite effect. A
 * static constructor builds one gradient whose alpha falls from 0.8 at stop 0 to 0 at stop 0.4.
 * The first instance to load turns that gradient into a texture, and a static count of loaded
 * instances decides when the last unload disposes it. Each instance loads the effect through a
 * swappable handle and re-reads the effect's parameters and technique whenever the handle reports
 * a change.
 */
namespace Reus.View.Giants
{
    using System;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    using QuaviBex;
    using QuaviBex.Content;
    using QuaviBex.Game2D;
    using QuaviBex.Graphics;

    /// <summary>
    /// A <see cref="SkeletonComponent"/> for giants that supports tinting and coloring.
    /// </summary>
    internal class GiantSkeletonComponent : SkeletonComponent
    {
        public static readonly ColorGradient GiantGradient;

        public static readonly float GiantGradientHeight;

        private static Texture2D gradientTexture;

        /// <summary>
        /// Number of instances currently loaded; OnLoad increments it and OnUnload decrements it,
        /// and it guards disposal of the shared texture.
        /// </summary>
        private static int loadedCount;

        private AssetHandle<Effect> giantEffectHandle;

        private Effect giantEffect;

        private EffectParameter gradientOffset;

        private EffectParameter gradientHeight;

        private EffectParameter gradient;

        static GiantSkeletonComponent()
        {
            GiantGradientHeight = 100;
            // The gradient starts as white with alpha 0, then its default alpha stops are cleared
            // so that only the two stops added next define its transparency.
            GiantGradient = new ColorGradient(new Color(255, 255, 255, 0));
            GiantGradient.AlphaStops.Clear();
            GiantGradient.AlphaStops.Add(new GradientStop<float>(0.0f, 0.8f));
            GiantGradient.AlphaStops.Add(new GradientStop<float>(0.4f, 0.0f));
        }

        public GiantSkeletonComponent(string collection, string skeleton)
            : base(collection, skeleton)
        {
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            loadedCount++;
            if (gradientTexture == null)
            {
                // Created lazily by the first load with a width of 200, then reused by later loads
                // until the loaded count drops to zero.
                gradientTexture = ColorGradient.CreateTexture(this.GraphicsDevice, new[] { GiantGradient }, 200);
            }

            this.giantEffectHandle = this.Content.LoadSwapable<Effect>("Effects/GiantSprite");
            this.giantEffectHandle.Changed += this.OnEffectLoaded;
            // Called once directly so the effect and its parameters are set right away, and not
            // only after the first swap.
            this.OnEffectLoaded(this.giantEffectHandle, EventArgs.Empty);
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            this.giantEffectHandle.Changed -= this.OnEffectLoaded;
            loadedCount--;
            // The texture is static and shared, so it is disposed only when the last loaded giant
            // unloads; the next load recreates it because the field is set back to null.
            if (loadedCount <= 0 && gradientTexture != null && !gradientTexture.IsDisposed)
            {
                gradientTexture.Dispose();
                gradientTexture = null;
            }
        }

        private void OnEffectLoaded(object sender, EventArgs eventArgs)
        {
            this.giantEffect = ((AssetHandle<Effect>)sender).Asset;
            this.gradientOffset = this.giantEffect.Parameters["GradientOffset"];
            this.gradientHeight = this.giantEffect.Parameters["GradientHeight"];
            this.gradient = this.giantEffect.Parameters["Gradient"];

            this.giantEffect.CurrentTechnique = this.giantEffect.Techniques["GiantSprite"];
        }
    }
}
