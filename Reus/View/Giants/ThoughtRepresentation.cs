/*
 * Draws a giant's thought as a cloud with an icon and a trail of small bubbles, pinned to screen
 * edges when the giant is off screen. The constructor only stores references and creates the
 * opacity and tint properties. OnLoad registers the object for rendering, loads textures and
 * camera settings, and picks an icon from the thought; that choice can also start a looping red
 * pulse on the tint. Each Render swaps the sprite batch to identity view and world with a 2 by 2
 * orthographic projection, draws in -1..1 screen space, then restores the previous matrices.
 * FadeAndDie animates opacity to zero and then destroys the object, and OnUnload removes the
 * render entry.
 */
using System;
using System.Linq;

using Reus.Model.Giants.Thought;
using Reus.Model.Requirements;
using Reus.Settings.View;

using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Content;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Reus.View.Giants
{
    class ThoughtRepresentation : GameObject2D, IRenderable2D
    {
        #region Fields
        private IThought thought;
        /// <summary>
        /// Its Model's Position and Planet.SeaLevel place the cloud each frame.
        /// </summary>
        private GiantRepresentation giantRepresentation;
        private GraphicsDevice graphicsDevice;

        // Animation
        private AnimationProperty<float> opacity;
        /// <summary>
        /// Starts white; StartMissingAnimation pulses it, and drawing blends it half with white.
        /// </summary>
        private AnimationProperty<Color> iconTint;

        // Graphics
        private uint renderEntry;
        
        // Assets
        private AssetHandle<Texture2D> cloudTexture;
        private AssetHandle<Texture2D> cloudBubbleTexture;
        private AssetHandle<Texture2D> thoughtImage;
        /// <summary>
        /// MaxZoom and MinZoom feed ZoomLevel.
        /// </summary>
        private AssetHandle<CameraSettings> cameraSettings;

        // Events
        public event EventHandler BeforeRender;
        #endregion

        #region Properties
        /// <summary>
        /// Computed as (Zoom - MaxZoom) / MinZoom, so Zoom 3, MaxZoom 1, MinZoom 4 give 0.5. It
        /// needs cameraSettings from OnLoad, and the cast throws if the camera is not a
        /// CameraComponent.
        /// </summary>
        protected float ZoomLevel
        {
            get
            {
                CameraComponent cameraComponent = (CameraComponent)RenderManager.Camera;

                return (cameraComponent.Zoom - cameraSettings.Asset.MaxZoom) / cameraSettings.Asset.MinZoom;
            }
        }

        public int Layer
        {
            get { return 5000; }
        }

        public int SubLayer
        {
            get;
            set;
        }

        /// <summary>
        /// Position, Angle and Visible are fixed; placement is computed in DrawThought instead.
        /// </summary>
        public Vector3 Position
        {
            get { return Vector3.Zero; }
        }

        public float Angle
        {
            get { return 0f; }
        }

        public bool Visible
        {
            get { return true; }
        }
        #endregion

        #region Constructors
        public ThoughtRepresentation(GiantRepresentation giant, IThought thought)
        {
            this.thought = thought;
            this.giantRepresentation = giant;

            opacity = new AnimationProperty<float>(1f);
            iconTint = new AnimationProperty<Color>(Color.White);
        }
        #endregion

        #region GameObject2D
        protected override void OnLoad()
        {
            base.OnLoad();

            this.graphicsDevice = RenderManager.GraphicsDevice;

            // Register for rendering
            renderEntry = RenderManager.RegisterRenderable(this);

            // Load assets
            cloudTexture = Content.LoadSwapable<Texture2D>("Textures/Icons/Cloud");
            cloudBubbleTexture = Content.LoadSwapable<Texture2D>("Textures/Icons/CloudBubble");
            // Choosing the icon may start the tint pulse as a side effect.
            thoughtImage = LoadThoughtImage();
            cameraSettings = Content.LoadSwapable<CameraSettings>("Settings/View/Camera");
        }

        private AssetHandle<Texture2D> LoadThoughtImage()
        {
            // Only the first reason picks the icon, and First throws if Reasons is empty. Any
            // other thought type gets the warm icon with no pulse.
            if (thought is UnableToPlaceFloraThought)
            { 
                return LoadUnableToPlaceFloraImage(((UnableToPlaceFloraThought)thought).Reasons.First());
            }

            return Content.LoadSwapable<Texture2D>("Textures/Icons/Warm");
        }

        private AssetHandle<Texture2D> LoadUnableToPlaceFloraImage(FailureReason reason)
        {
            // Every known reason and the fallback start the same pulse; only the texture path
            // differs.
            switch (reason)
            {
                case FailureReason.TooHot:
                    StartMissingAnimation();

                    return Content.LoadSwapable<Texture2D>("Textures/Icons/warm");

                case FailureReason.TooCold:
                    StartMissingAnimation();

                    return Content.LoadSwapable<Texture2D>("Textures/Icons/cold");

                case FailureReason.IsNotPatchType:
                    StartMissingAnimation();

                    return Content.LoadSwapable<Texture2D>("Textures/Icons/terrain");

                case FailureReason.TooLittleFlora:
                    StartMissingAnimation();

                    return Content.LoadSwapable<Texture2D>("Textures/Icons/flora");

                case FailureReason.TooLittleFertility:
                    StartMissingAnimation();

                    return Content.LoadSwapable<Texture2D>("Textures/Icons/fertility");
            }

            StartMissingAnimation();

            return Content.LoadSwapable<Texture2D>("Textures/Icons/cloud");
        }
        private void StartMissingAnimation()
        {
            // Goes from full red to red with every channel, alpha included, scaled by 0.1, with
            // quadratic ease in and out, and the clip loops it.
            ColorFromToAnimation animation = new ColorFromToAnimation(Color.Red, Color.Red * 0.1f, 1f, new QuadraticEase() { Mode = EasingMode.EaseInOut }, EndBehavior.Stop);
            AnimationClip<Color> animationClip = new AnimationClip<Color>(animation, LoopBehavior.Loop);

            AnimationService.StartAnimation(animationClip, this.iconTint);
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            // Uses the handle returned by RegisterRenderable in OnLoad.
            RenderManager.RemoveRenderable(renderEntry);
        }

        protected void OnBeforeRender(EventArgs e)
        {
            if (BeforeRender != null)
            {
                BeforeRender(this, e);
            }
        }
        #endregion

        #region IRenderable2D and IRenderable Methods
        /// <seealso cref="IRenderable2D.Render"/>
        public void Render(ISceneCamera2D camera)
        {
            // Raised before the sprite batch matrices change.
            OnBeforeRender(EventArgs.Empty);

            SpriteBatcher spriteBatch = RenderManager.SpriteBatch;

            Matrix projection = spriteBatch.Projection;
            Matrix view = spriteBatch.View;
            Matrix world = spriteBatch.World;

            var vp = graphicsDevice.Viewport;

            // With identity view and world, this maps x and y from -1 to 1 across the viewport, so
            // DrawThought works in those units.
            spriteBatch.Projection = Matrix.CreateOrthographic(2f, 2f, 0, 1);
            spriteBatch.World = Matrix.Identity;
            spriteBatch.View = Matrix.Identity;

            DrawThought();

            // Restores the saved matrices so later renderables sharing the sprite batch draw as
            // before.
            spriteBatch.Projection = projection;
            spriteBatch.View = view;
            spriteBatch.World = world;
        }

        private void DrawThought()
        {
            SpriteBatcher sb = RenderManager.SpriteBatch;

            var vp = RenderManager.GraphicsDevice.Viewport;

            // Multiplying y sizes by width over height keeps the icon square in pixels, since both
            // axes span 2 units.
            float ar = vp.AspectRatio;

            // Clamps to 0..1, then eases out cubically: 0.5 becomes 1 - 0.5^3 = 0.875.
            float zl = 1F - (float)Math.Pow((1F - MathHelper.Clamp(ZoomLevel, 0F, 1F)), 3);

            // Gives 5 at zl 0 down to 0 at zl 1, so the size factor sc + 1 runs from 6 to 1; zl
            // 0.875 gives 0.625 and an icon 0.04875 wide.
            float sc = (1f - zl) * 5F;

            Vector2 iconSize = new Vector2(0.03f, 0.03f * ar) * (sc + 1f);
            Vector2 halfIconSize = iconSize * 0.5f;

            // Position is taken as a fraction of a full turn, so 0.25 gives pi / 2.
            var angle = giantRepresentation.Model.Position * Math.PI * 2d;

            // Anchor point 250 units above sea level along that angle.
            var planetpos = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * (giantRepresentation.Model.Planet.SeaLevel + 250);

            // Brings the anchor into the same -1..1 space the sprite batch now uses.
            Vector2 nip = Vector2.Transform(planetpos, RenderManager.Camera.View * RenderManager.Camera.Projection);

            Vector2 oo = Vector2.Zero;

            // Pushes the icon back inside the edges: nip.X 0.99 with half width 0.03 reaches 1.02,
            // so oo.X becomes -0.02 and n.X is 0.97.
            if (nip.X - halfIconSize.X < -1F)
            {
                oo.X = -1F - (nip.X - halfIconSize.X);
            }
            else if (nip.X + halfIconSize.X > 1F)
            {
                oo.X = 1F - (nip.X + halfIconSize.X);
            }

            if (nip.Y - halfIconSize.Y < -1F)
            {
                oo.Y = -1F - (nip.Y - halfIconSize.Y);
            }
            else if (nip.Y + halfIconSize.Y > 1F)
            {
                oo.Y = 1F - (nip.Y + halfIconSize.Y);
            }

            // n is the drawn cloud centre, while nip stays unclamped and shapes the bubble curve.
            Vector2 n = nip + oo;

            float rx = (float)Math.Cos(angle);
            float ry = (float)Math.Sin(angle);
            // Start of the bubble trail, at radius 175 on the same angle.
            Vector2 npo = Vector2.Transform(new Vector2(rx, ry) * 175f, RenderManager.Camera.View * RenderManager.Camera.Projection);

            // mu = (i / 5)^2 gives 0, 0.04, 0.16, 0.36 and 0.64, so bubbles bunch near the start
            // and stop short of the cloud. Each is a Hermite point from npo to n, with tangents
            // nip - npo and npo - n.
            for (int i = 0; i < 5; i++)
            {
                float mu = (float)Math.Pow((float)(i) / 5f, 2);

                Vector2 nip0 = new Vector2(MathHelper.Hermite(npo.X, nip.X - npo.X, n.X, npo.X - n.X, mu), MathHelper.Hermite(npo.Y, nip.Y - npo.Y, n.Y, npo.Y - n.Y, mu));

                // Bubble size scales with the same zoom factor as the icon and fades with opacity.
                sb.Draw(this.cloudBubbleTexture, nip0, null, new Vector2(0.005f, 0.00365f * ar) * (sc + 1f), 0f, new Vector2(100F / 2F, 75F / 2F), Color.White * opacity, 0f, SpriteEffects.None, false);
            }

            // The cloud is drawn first so the icon sits on top at three quarters of its size.
            sb.Draw(cloudTexture, n, null, iconSize, 0, new Vector2(200f, 200f), Color.White * opacity, 0f, SpriteEffects.None, false);
            // Lerping at 0.5 keeps the icon pale: white against full red gives about (255, 128,
            // 128).
            sb.Draw(thoughtImage, n, null, iconSize * 0.75f, 0, new Vector2(125f, 125f), Color.Lerp(Color.White, this.iconTint, 0.5f) * opacity, 0f, SpriteEffects.None, false);
        }
        #endregion

        public void FadeAndDie()
        {
            // Animates opacity from its current value to 0 over 0.3, then destroys the object once
            // the animation finishes; a running tint pulse is not stopped here.
            AnimationService.StartAnimation(new SingleFromToAnimation(opacity, 0f, 0.3f, null, EndBehavior.Stop), opacity).AnimationFinished +=
                delegate
                {
                    this.Destroy();
                };
        }
        #region IRenderable2D and IRenderable Methods
        /// <inheritdoc />
        public bool InViewFrustrum { get; set; }

        /// <inheritdoc />
        public void CullAndLod(ISceneCamera2D camera)
        {
            // Reports itself always in view, so the thought is never culled.
            InViewFrustrum = true;
        }

        /// <inheritdoc />
        public void PreCull(ISceneCamera2D camera)
        {
        }

        /// <inheritdoc />
        public void PreRender(ISceneCamera2D camera)
        {
        }
        #endregion
    }
}
