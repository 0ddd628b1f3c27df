/*
 * Renders stereo views as a red-cyan anaglyph. PreRender saves the current render targets and
 * resizes the two eye buffers to match the back buffer. Begin directs each eye into its own
 * buffer, and PostRender restores the saved targets and composites the buffers. Calls are expected
 * in the order PreRender, Begin and End for each eye, then PostRender.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Graphics.Stereo
{
    public class AnaglyphFuser : IFuser, IDisposable
    {
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// The targets bound before PreRender; PostRender restores them before compositing.
        /// </summary>
        RenderTargetBinding [] oldState;

        /// <summary>
        /// Left-eye image, or right-eye image when SwapEyes is set.
        /// </summary>
        RenderTarget2D firstRendertarget;
        RenderTarget2D secondRendertarget;

        SpriteBatch spriteBatch;

        Vector4 clearColor;

        public AnaglyphFuser (GraphicsDevice graphicsDevice)
        {
            this.graphicsDevice = graphicsDevice;

            firstRendertarget = new RenderTarget2D (graphicsDevice,
                                                    graphicsDevice.PresentationParameters.BackBufferWidth,
                                                    graphicsDevice.PresentationParameters.BackBufferHeight,
                                                    false,
                                                    SurfaceFormat.Color,
                                                    graphicsDevice.PresentationParameters.DepthStencilFormat);

            secondRendertarget = new RenderTarget2D (graphicsDevice,
                                                     graphicsDevice.PresentationParameters.BackBufferWidth,
                                                     graphicsDevice.PresentationParameters.BackBufferHeight,
                                                     false,
                                                     SurfaceFormat.Color,
                                                     graphicsDevice.PresentationParameters.DepthStencilFormat);

            // Uses the shared global sprite batch rather than creating its own.
            spriteBatch = GlobalSpriteBatch.I.SpriteBatch;
        }

        public void Dispose ()
        {
            // PreRender recreates the buffers after Dispose, because it treats a null first buffer
            // as needing reallocation.
            oldState = null;
            if (firstRendertarget != null)
                firstRendertarget.Dispose ();
            if (secondRendertarget != null)
                secondRendertarget.Dispose ();
            firstRendertarget = null;
            secondRendertarget = null;
        }

        public bool SwapEyes
        {
            get;
            set;
        }

        public void PreRender ()
        {
            oldState = graphicsDevice.GetRenderTargets ();

            // Only the first buffer is checked, since both buffers are always recreated together
            // at the same size.
            if (firstRendertarget == null ||
                firstRendertarget.Width != graphicsDevice.PresentationParameters.BackBufferWidth ||
                firstRendertarget.Height != graphicsDevice.PresentationParameters.BackBufferHeight)
            {
                if (firstRendertarget != null)
                    firstRendertarget.Dispose ();
                if (secondRendertarget != null)
                    secondRendertarget.Dispose ();

                firstRendertarget = new RenderTarget2D (graphicsDevice,
                                                        graphicsDevice.PresentationParameters.BackBufferWidth,
                                                        graphicsDevice.PresentationParameters.BackBufferHeight,
                                                        false,
                                                        SurfaceFormat.Color,
                                                        graphicsDevice.PresentationParameters.DepthStencilFormat);

                secondRendertarget = new RenderTarget2D (graphicsDevice,
                                                         graphicsDevice.PresentationParameters.BackBufferWidth,
                                                         graphicsDevice.PresentationParameters.BackBufferHeight,
                                                         false,
                                                         SurfaceFormat.Color,
                                                         graphicsDevice.PresentationParameters.DepthStencilFormat);
            }
        }

        public void Begin (Eye eye)
        {
            // Swapping sends each eye's rendering into the other buffer, reversing the red and
            // cyan channels.
            if (SwapEyes)
                eye = eye == Eye.Left ? Eye.Right : Eye.Left;

            if (eye == Eye.Left)
                graphicsDevice.SetRenderTarget (firstRendertarget);
            else
                graphicsDevice.SetRenderTarget (secondRendertarget);

            // Color and depth are cleared; clearColor stays Vector4.Zero, transparent black, until Clear
            // sets it.
            graphicsDevice.Clear (ClearOptions.Target | ClearOptions.DepthBuffer, clearColor, 1, 0);
        }

        public void End ()
        {

        }

        /// <summary>
        /// Must follow both eye passes: the restored target receives the composite.
        /// </summary>
        public void PostRender ()
        {
            graphicsDevice.SetRenderTargets (oldState);

            // The red tint keeps only the first image's red channel, so a pixel of (200,100,50)
            // becomes (200,0,0).
            spriteBatch.Begin (SpriteSortMode.Immediate, BlendState.Opaque);
            spriteBatch.Draw (firstRendertarget, Vector2.Zero, Color.Red);
            spriteBatch.End ();

            // The cyan tint keeps green and blue from the second image; added to the red pass,
            // (200,0,0) plus (0,120,160) gives (200,120,160).
            spriteBatch.Begin (SpriteSortMode.Immediate, BlendState.Additive);
            spriteBatch.Draw (secondRendertarget, Vector2.Zero, new Color (0, 255, 255));
            spriteBatch.End ();
        }

        /// <summary>
        /// The color only takes effect on the next Begin.
        /// </summary>
        public void Clear (Vector4 color)
        {
            clearColor = color;
        }
    }
}
