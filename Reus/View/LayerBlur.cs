/*
 * A layer listener that blurs the currently bound render target in place. Depending on its Moment,
 * it does this either when the layer begins or when the layer ends.
 */
using Microsoft.Xna.Framework.Graphics;
using Reus.View.FX;
using QuaviBex.Graphics;

namespace Reus.View
{
    internal class LayerBlur : ILayerListener
    {
        internal enum Moment
        {
            Start,
            End
        }

        private readonly Reus.View.FX.Blur blur;
        private readonly Moment moment;

        public LayerBlur(Reus.View.FX.Blur blur, Moment moment)
        {
            this.blur = blur;
            this.moment = moment;
        }

        public void Begin(RenderManager2D renderManager)
        {
            if (moment == Moment.Start)
                Apply(renderManager);
        }

        public void End(RenderManager2D renderManager)
        {
			if (moment == Moment.End)
                Apply(renderManager);
        }

        private void Apply(RenderManager2D renderManager)
        {
            // Submit rendered commands from SpriteBatch to GPU, so the RenderTarget is fully rendered.
            renderManager.SpriteBatch.Submit();
            var device = renderManager.GraphicsDevice;
			// Only the first bound target is used, and it serves as both source and destination of
			// the blur. The cast throws if that target is not a RenderTarget2D.
			var renderTarget = (RenderTarget2D)device.GetRenderTargets()[0].RenderTarget;
            blur.Apply(renderTarget, renderTarget);
        }
    }
}
