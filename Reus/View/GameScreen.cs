/*
 * Provides an abstract full-screen UI control that draws a 2D game world through a post-processing
 * chain and adds overlays on top. OnLoad builds the game environment, the color grading manager
 * and the pause assets from the control's services, and OnUnload destroys the environment. Each
 * OnRender draws the world into one of two same-sized render targets. Color grading and every
 * enabled post processor then copy from one target into the other, and the last pass goes back to
 * the targets that were bound before. Pause shading, child controls, letterbox bars and pause text
 * are layered in a fixed order, and a screenshot requested by the Pause key is written at the end
 * of the next render.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Font;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics.Stereo;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.XNA;
using RenderTarget2D = Microsoft.Xna.Framework.Graphics.RenderTarget2D;
using Reus.View.PostProcessors;
using Reus.Settings.View;
using Reus.Localization;

namespace Reus.View
{
    abstract class GameScreen : UIControl
    {
        GameEnvironment2D gameEnvironment = null;
        ReferencedContentManager content = null;
        /// <summary>
        /// Ping-pong pair: index 0 receives the world drawing and carries a depth-stencil buffer,
        /// and index 1 has none. Passes alternate reading one and writing the other.
        /// </summary>
        RenderTarget2D[] gameRenderSurface = new RenderTarget2D[2];
        bool useOffscreenTarget = true, takeScreenshot = false;
        /// <summary>
        /// Read once when the instance is built, so later changes to the global setting do not
        /// affect an existing screen.
        /// </summary>
        bool disablePostProcessing = Settings<RenderSettings>.Global.DisablePostProcessing;
        /// <summary>
        /// Toggled by F9 in OnKeyPressed. When false, child controls such as dialogs are skipped
        /// during rendering.
        /// </summary>
        bool renderChildUI = true;
        AssetHandle<SkyGradient> skyGradient;
        Texture2D pauseGradient;
        QuaviBex.Font.Font pauseFont;
        List<IPostProcessor> postProcessors = new List<IPostProcessor>();

        public Microsoft.Xna.Framework.Game Game { get; set; }
        /// <summary>
        /// Read through AnimationValue every frame. Any value above zero draws black bars covering
        /// 10% of the height per unit of weight at the top and bottom.
        /// </summary>
        protected IAnimatableProperty<float> LetterBoxWeight { get; private set; }
        protected IAnimatableProperty<float> PauseWeight { get; private set; }
        public List<IPostProcessor> PostProcessors { get { return postProcessors; } }
        public GameEnvironment2D GameEnvironment { get { return gameEnvironment; } }
        protected GraphicsDevice GraphicsDevice { get { return Screen.Renderer.GraphicsDevice; } }
        protected ReferencedContentManager Content { get { return content; } }
        protected ColorGradingManager ColorGradingManager { get; private set; }

        public GameScreen(Microsoft.Xna.Framework.Game game)
        {
            Game = game;
            Style = "GameScreen";
            VerticalAlignment = VerticalAlignment.Stretch;
            HorizontalAlignment = HorizontalAlignment.Stretch;

            // We need to make the letterbox weight a normal animation
            // property so all changes to it are processed in one frame.
            LetterBoxWeight = new AnimationProperty<float>(0.0f);
            // Scales the alpha of the pause gradient and text, and drives the slide-in position of
            // the pause text.
            PauseWeight = new AnimationProperty<float>(0.0f);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            GraphicsDevice graphicsDevice = Environment.Services.GetService<IGraphicsDeviceService>().GraphicsDevice;
            content = Environment.Services.GetService<ReferencedContentManager>();
            AudioManager audioManager = Environment.Services.GetService<AudioManager>();

            this.gameEnvironment = new GameEnvironment2D(graphicsDevice, content, audioManager);
            this.ColorGradingManager = new ColorGradingManager(graphicsDevice, content);

            var tex00 = new ColorGradient(Color.Black * 0.7f, Color.Transparent);
            // One-entry gradient from 70% black to transparent, stretched over the top sixth of
            // the screen while paused.
            pauseGradient = ColorGradient.CreateTexture(GraphicsDevice, new[] { tex00 }, 200, false, true);
            pauseFont = new QuaviBex.Font.Font(GraphicsDevice, "Fonts/Lib_Zh_Bd.ttf", 30, QuaviBex.Font.FontStyle.Bold);
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            // Assumes OnLoad already ran, since gameEnvironment is only created there.
            gameEnvironment.Destroy();
        }

        protected override void OnRender(RenderContext context)
        {
            GraphicsDevice graphicsDevice = Screen.Renderer.GraphicsDevice;
            // Flushes any open UI batch so the render-target switches and the explicit
            // SpriteBatch.Begin calls below do not mix with it.
            Screen.Renderer.EndBatch();

            // Saves the incoming opacity and transform so children see this control's combined
            // values; both are restored at the end of the method.
            float contextOpacity = context.Opacity;
            RenderTransform contextTransform = context.RenderTransform;
            context.RenderTransform *= RenderTransform;
            context.Opacity *= Opacity;

            // Update the surface to be rendered to if required.
            // This might happen if the screen size changed.
            ValidateRenderSurface();

            // Remembers the caller's targets so the final image is returned to them instead of
            // staying in an offscreen surface.
            RenderTargetBinding[] oldRenderTargets = graphicsDevice.GetRenderTargets();
            // Snapshot of the enabled processors for this frame; the count decides how many copy
            // passes run.
            IPostProcessor[] effects = postProcessors.Where(pp => pp.Enabled).ToArray();


            // Index of the surface holding the newest image. Example: world into 0, grading writes
            // 1 (index 1), then with two effects the first reads 1 and writes 0 (index 0), and the
            // second reads 0 and writes to the old targets.
            int rtIndex = 0;

            if (!disablePostProcessing)
            {
                graphicsDevice.SetRenderTarget(gameRenderSurface[rtIndex]);
            }
            gameEnvironment.RenderManager.Draw(Eye.Left, Settings<VideoSettings>.Global.DesiredAspectRatio);

            // Color grading.
            if(!disablePostProcessing && ColorGradingManager.Apply(gameRenderSurface[rtIndex], gameRenderSurface[(rtIndex + 1) % 2]))
            {
                // The index only moves when Apply reports true, so a grading pass that writes
                // nothing leaves the ungraded image current.
                rtIndex = (rtIndex + 1) % 2;
            }

            // Pausing
            var pauseWeight = PauseWeight.AnimationValue;
            // Drawn in its own immediate batch before children and before the final copy, so it
            // lands on whatever target is bound at that point.
            if (pauseWeight > 0.0f)
            {
                Screen.Renderer.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);
                Screen.Renderer.SpriteBatch.Draw(
                    pauseGradient,
                    new Rectangle(0, 0, (int)ActualWidth, (int)(ActualHeight / 6)),
                    Color.White * pauseWeight);
                Screen.Renderer.SpriteBatch.End();
            }

            // Child elements (e.g. Dialogs)
            if (renderChildUI)
            {
                // Children receive the context with this control's transform and opacity already
                // applied.
                foreach (UIControl child in Children)
                {
                    child.Render(context);
                }
            }

            // Closes any batch left open by child rendering before render targets change.
            Screen.Renderer.EndBatch();

            // The seemingly complex stuff here is there so we don't have to create more intermediate
            // render targets than we really need.
            if (!disablePostProcessing)
            {
                // If we do not have any fullscreen effects, we can directly draw to the backbuffer, since the first draw call cleared the render target anyway.
                if (effects.Length == 0)
                {
                    // No effects: the current surface is copied once to the old targets with
                    // opaque blending and point sampling, so no extra pass or surface is needed.
                    graphicsDevice.SetRenderTargets(oldRenderTargets);
                    Screen.Renderer.SpriteBatch.Begin(
                        SpriteSortMode.Immediate, BlendState.Opaque,
                        SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone);
                    Screen.Renderer.SpriteBatch.Draw(
                        gameRenderSurface[rtIndex], ActualBounds.ToRectangle(), Color.White);
                    Screen.Renderer.SpriteBatch.End();
                }
                else
                {
                    for (int i = 0; i < effects.Length; i++)
                    {
                        effects[i].Prepare(gameRenderSurface[rtIndex]);
                        // The last pass writes straight into the old targets, which avoids a third
                        // surface and a separate final copy.
                        if (i == effects.Length - 1) // Last one: To back buffer.
                        {
                            graphicsDevice.SetRenderTargets(oldRenderTargets);
                        }
                        else // To current render target
                        {
                            // Intermediate passes write into the surface not being read, since a
                            // pass cannot sample and render to the same target.
                            graphicsDevice.SetRenderTarget(gameRenderSurface[(rtIndex + 1) % 2]);
                        }
                        Screen.Renderer.SpriteBatch.Begin(
                            SpriteSortMode.Immediate, BlendState.Opaque,
                            SamplerState.PointClamp, DepthStencilState.None, RasterizerState.CullNone, effects[i].Effect);
                        Screen.Renderer.SpriteBatch.Draw(
                            gameRenderSurface[rtIndex], ActualBounds.ToRectangle(), Color.White);
                        Screen.Renderer.SpriteBatch.End();
                        // Flipped after every pass so the next effect reads what this one wrote.
                        rtIndex = (rtIndex + 1) % 2;
                    }
                }
            }

            // Letterboxing
            float letterBoxWeight = LetterBoxWeight.AnimationValue;
            if (letterBoxWeight > 0.0f)
            {
                // Example: weight 0.5 gives margin 0.05 and marginH 0.95, so the top bar spans the
                // first 5% of the height and the bottom bar starts at 95%. The bars are drawn
                // after post-processing, so no effect alters them.
                float margin = 0.1f * letterBoxWeight;
                float marginH = 1.0f - margin;

                Screen.Renderer.BeginBatch();
                RenderTransform transform = RenderTransform;
                transform.Draw(Screen.Renderer.SpriteBatch, Screen.Renderer.WhiteTexture,
                    new RectangleF(ActualX, ActualY, ActualWidth, margin * ActualHeight), null, Color.Black);
                transform = RenderTransform;
                transform.Draw(Screen.Renderer.SpriteBatch, Screen.Renderer.WhiteTexture,
                    new RectangleF(ActualX, ActualY + ActualHeight * marginH, ActualWidth, margin * ActualHeight), null, Color.Black);
                Screen.Renderer.EndBatch();
            }

            // Pause text
            if (pauseWeight > 0.0f)
            {
                var str = L.Get(LK.Pause);

                // Scaled by UIScale to match the scale passed to DrawString; half of it is used as
                // the origin, which centers the text on its position.
                var size = pauseFont.MeasureString(str) * Screen.UIScale;

                Screen.Renderer.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.LinearClamp, DepthStencilState.None, RasterizerState.CullNone);

                // Black shadow offset one pixel right and down, drawn first so the white copy sits
                // on top. The vertical position eases out: weight 0 gives 0, 0.5 gives 7.5% of the
                // height, and 1 gives 10%.
                SpriteBatchEx.DrawString(
                       Screen.Renderer.SpriteBatch,
                       pauseFont,
                       str,
                       new Vector2(ActualWidth / 2.0f + 1, ActualHeight / 10.0f * (1 - (1 - pauseWeight) * (1 - pauseWeight)) + 1),
                       Color.Black * pauseWeight,
                       0.0f,
                       size / 2.0f,
                       new Vector2(Screen.UIScale));

                SpriteBatchEx.DrawString(
                    Screen.Renderer.SpriteBatch,
                    pauseFont,
                    str,
                    new Vector2(ActualWidth / 2.0f, ActualHeight / 10.0f * (1 - (1 - pauseWeight) * (1 - pauseWeight))),
                    Color.White * pauseWeight,
                    0.0f,
                    size / 2.0f,
                    new Vector2(Screen.UIScale));

                Screen.Renderer.SpriteBatch.End();
            }

            if (takeScreenshot)
            {
                // Runs after all of this control's drawing, and the flag is cleared so one key
                // press produces one file.
                TakeScreenshot();
                takeScreenshot = false;
            }

            // Restores the values saved at the start so sibling controls are not affected by this
            // control's transform or opacity.
            context.RenderTransform = contextTransform;
            context.Opacity = contextOpacity;
        }
        private void ValidateRenderSurface()
        {
            // Only surface 0 is checked because both surfaces are always recreated together. Sizes
            // truncate, so 1280.6 becomes 1280. A change in multisample count also forces
            // recreation.
            if (gameRenderSurface[0] == null ||
                gameRenderSurface[0].Width != (int)ActualWidth ||
                gameRenderSurface[0].Height != (int)ActualHeight ||
                gameRenderSurface[0].MultiSampleCount != GraphicsDevice.PresentationParameters.MultiSampleCount)
            {
                if (gameRenderSurface[0] != null) gameRenderSurface[0].Dispose();
                if (gameRenderSurface[1] != null) gameRenderSurface[1].Dispose();
                gameRenderSurface[0] = new RenderTarget2D(
                    GraphicsDevice, (int)ActualWidth, (int)ActualHeight, false,
                    SurfaceFormat.Color, DepthFormat.Depth24Stencil8,
                    GraphicsDevice.PresentationParameters.MultiSampleCount,
                    RenderTargetUsage.PreserveContents);  
                gameRenderSurface[1] = new RenderTarget2D(
                    GraphicsDevice, (int)ActualWidth, (int)ActualHeight, false,
                    SurfaceFormat.Color, DepthFormat.None,
                    GraphicsDevice.PresentationParameters.MultiSampleCount,
                    RenderTargetUsage.PreserveContents);
            }
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            // Only a fresh Pause press requests a screenshot, and it is consumed. Insert forces a
            // garbage collection and F9 toggles child UI, and both still pass to the base handler.
            if (key == Keys.Pause && !repetition)
            {
                takeScreenshot = true;
                return true;
            }
            else if (key == Keys.Insert)
            {
                GC.Collect();
            }
            else if (key == Keys.F9)
            {
                renderChildUI = !renderChildUI;
            }
            return base.OnKeyPressed(key, repetition);
        }

        public string AssemblyProduct
        {
            get
            {
                // Returns the entry assembly's product name, or an empty string if the attribute
                // is absent. In that case Path.Combine leaves screenshots directly in the base
                // folder.
                object[] attributes = Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        private void TakeScreenshot()
        {
            int width = GraphicsDevice.PresentationParameters.BackBufferWidth;
            int height = GraphicsDevice.PresentationParameters.BackBufferHeight;

            string baseFolder;
            // Treated as macOS when the platform reports MacOSX, or when it is not Windows NT and
            // a /Users/ directory exists.
            if (System.Environment.OSVersion.Platform == PlatformID.MacOSX || (System.Environment.OSVersion.Platform != PlatformID.Win32NT && Directory.Exists("/Users/")))
            {
                baseFolder = System.Environment.GetEnvironmentVariable("HOME");
                if (string.IsNullOrEmpty(baseFolder))
                {
                    baseFolder = ".";
                }
                else
                {
                    baseFolder += "/Library/Application Support"; // Use this for everything that isn't a document
                }
            }
            else if (System.Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // XDG_DATA_HOME is used as given. Otherwise HOME plus /.local/share is used, and
                // if neither is set, the current directory.
                baseFolder = System.Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                if (string.IsNullOrEmpty(baseFolder))
                {
                    baseFolder = System.Environment.GetEnvironmentVariable("HOME");
                    if (string.IsNullOrEmpty(baseFolder))
                    {
                        baseFolder = ".";
                    }
                    else
                    {
                        baseFolder += "/.local/share";
                    }
                }
            }
            else
            {
                // Every other platform, including Windows, saves to the user's Pictures folder.
                baseFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            }
            string screenshotDirectory = Path.Combine(baseFolder, AssemblyProduct);

            // Get first name that doesn't exist yet
            string screenshotFile = Enumerable.Range(0, Int32.MaxValue).Select(i => i == 0 ? "" : "_" + i.ToString(CultureInfo.InvariantCulture)).Select(str => Path.Combine(screenshotDirectory, "Screenshot_" + DateTime.Now.ToFileTime() + str + ".png")).FirstOrDefault(str => !File.Exists(str));

            try
            {
                // Sized and formatted like the back buffer, so the pixel read-back below matches
                // it one to one.
                using (var screenshot = new Texture2D(GraphicsDevice, width, height, false, GraphicsDevice.PresentationParameters.BackBufferFormat))
                {
                    Color[] data = new Color[width * height];
                    GraphicsDevice.GetBackBufferData(data);
                    for (int i = 0; i < data.Length; i++)
                    {
                        // Forces every pixel to full alpha so the PNG is opaque whatever alpha
                        // values the back buffer held.
                        data[i].A = 255;
                    }
                    screenshot.SetData(data);

                    string directory = Path.GetDirectoryName(screenshotFile);

                    // The product subfolder may not exist yet, so it is created before
                    // File.Create.
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    using (Stream stream = File.Create(screenshotFile))
                    {
                        screenshot.SaveAsPng(stream, width, height);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while reading pixels, creating the folder or writing the file is
                // reported with the file name and the exception instead of propagating.
                OnScreenshot(Path.GetFileName(screenshotFile), e);
                return;
            }
            OnScreenshot(Path.GetFileName(screenshotFile), null);
        }

        /// <summary>
        /// Hook for subclasses to report the result; a null error means the file was written. The
        /// default does nothing.
        /// </summary>
        protected virtual void OnScreenshot(string name, Exception error) { }
    }
}
