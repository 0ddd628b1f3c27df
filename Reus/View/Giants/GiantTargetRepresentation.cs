/*
 * Shows a marker on the planet surface at a giant's target position: a small shadowed object that
 * holds a floating portrait of the giant's type. The constructor places the object with a surface
 * position component and builds the floating child. OnLoad fetches the UI animation service, the
 * camera and the ticker, registers for ticks, and starts the fade, rise, bob and shadow
 * animations. Tick resizes the portrait from the camera zoom each frame. Remove plays a short exit
 * and destroys the object when its tint fade ends, and OnUnload drops the ticker registration made
 * in OnLoad.
 */
namespace Reus.View.Giants
{
    using System;

    using Reus.View.Common;
    using Reus.View.Components;

    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;

    using Reus.View.Components;

    using QuaviBex;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Animation.Transitions;
    using QuaviBex.Collections;
    using QuaviBex.Game;
    using QuaviBex.Game2D;
    using QuaviBex.Input;

    /// <summary>
    /// A representation of a given giant.
    /// </summary>
    internal class GiantTargetRepresentation : GameObject, ISynchronousTickable
    {
        private readonly Model.Giants.Giant giant;

        /// <summary>
        /// Relative position on the planet surface passed to the constructor; it picks the patch
        /// the marker stands on and is exposed through Position.
        /// </summary>
        private readonly float position;

        private GameObject floatingObject;

        private Spatial2D floaterPosition;

        private IAnimationService animationService;

        private IndexedListNode<ISynchronousTickable> tickerEntry;

        private ICameraController cameraController;

        private TextureAtlasSpriteComponent imageComponent;

        /// <summary>
        /// Initializes a new instance of the <see cref="GiantTargetRepresentation"/> class.
        /// </summary>
        /// <param name="giant">The Model.</param>
        public GiantTargetRepresentation(Model.Giants.Giant giant, float position)
        {
            this.giant = giant;
            this.position = position;
            this.Name = string.Format("{0}Giant.TargetPosition", this.giant.Type);

            // The marker sits at the center of the patch found from the relative position.
            this.Components.AddComponent(
                new SurfacePositionComponent(
                    this.giant.Planet.Surface.GetPatchFromRelativeIndex(position).RelativeCenterIndex,
                    0.45f,
                    true,
                    1f));
            this.Components.AddComponent(new CompositRenderableComponent(2500));
            this.Components.AddComponent(new ShadowComponent("GeneralPurpose/s_3", 1));

            this.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.25f));

            this.floatingObject = new GameObject(this.Name + ".Floater");
            this.floatingObject.Components.AddComponent(this.floaterPosition = new Spatial2D());
            this.floatingObject.Components.AddComponent(
                this.imageComponent = new TextureAtlasSpriteComponent(
                                          @"Textures/Icons/Portraits/Icons",
                                          string.Format(@"Giant_portraits/{0}_giant_portrait", giant.Type)));
            // The portrait's scale is 40/600 divided by the 0.25 given to the parent, about 0.267,
            // so multiplied by the parent's 0.25 it comes to 40/600.
            this.floatingObject.SetValue(
                Spatial2D.ScalePropertyMeta,
                new Vector2(40f / 600f) / new Vector2(0.25f));

            this.Children.Add(this.floatingObject);
        }

        /// <summary>
        /// Loads resources.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();
            this.animationService = this.Environment.Services.GetService<IUIAnimationServiceProvider>().AnimationService;
            this.cameraController = this.Environment.Services.GetService<ICameraController>();
            var ticker = this.Environment.Services.GetService<IUITickerProvider>().Ticker;
            // The returned node is kept so that OnUnload can take this object off the ticker;
            // without it the ticker would keep calling Tick after unload.
            this.tickerEntry = ticker.RegisterTickable(this);

            // fade in the floatingimage element
            this.animationService.StartAnimation(
                new ColorFromToAnimation(
                    Color.White * 0.0f,
                    Color.White,
                    0.5f,
                    new QuadraticEase(),
                    EndBehavior.Freeze),
                this.floatingObject.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta));

            // move his little ass up
            this.animationService.StartAnimation(
                new Vector2FromToAnimation(
                    new Vector2(0, 150f),
                    new Vector2(0, 70f),
                    0.5f,
                    new QuadraticEase(EasingMode.EaseIn)),
                this.floatingObject.Properties.Get<Vector2>(Spatial2D.PositionPropertyMeta));
            // The rise ends at y 70 after 0.5 s; this clip then waits 0.5 s and bobs between y 70
            // and 100 over 1 s, playing backward on each loop. It is started with a
            // ComposeAnimationTransition because it targets the same position property as the
            // rise.
            this.animationService.StartAnimation(
                new AnimationClip<Vector2>(
                    new Vector2FromToAnimation(
                        new Vector2(0f, 70f),
                        new Vector2(0f, 100f),
                        1f,
                        new QuadraticEase(EasingMode.EaseInOut),
                        EndBehavior.Freeze),
                    LoopBehavior.PlayBackward) { Delay = TimeSpan.FromSeconds(0.5) },
                this.floatingObject.Properties.Get<Vector2>(Spatial2D.PositionPropertyMeta),
                new ComposeAnimationTransition());

            // show shadow!
            this.animationService.StartAnimation(
                new SingleFromToAnimation(0.0f, 1f, 0.5f, new QuadraticEase(), EndBehavior.Freeze),
                this.Properties.Get<float>(ShadowComponent.OpacityPropertyMeta));
            // After the 0.5 s fade-in brings the shadow to full opacity, the shadow pulses between
            // opacity 1 and 0.8 every second, starting after the same 0.5 s delay.
            this.animationService.StartAnimation(
                new AnimationClip<float>(
                    new SingleFromToAnimation(1f, 0.8f, 1f, new QuadraticEase(EasingMode.EaseInOut)) { EndBehavior = EndBehavior.Freeze },
                    LoopBehavior.PlayBackward) { Delay = TimeSpan.FromSeconds(0.5f) },
                this.Properties.Get<float>(ShadowComponent.OpacityPropertyMeta),
                new ComposeAnimationTransition());
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            this.tickerEntry.Remove();
        }

        /// <summary>
        /// Begins removal.
        /// </summary>
        public void Remove()
        {
            // Read before the scale animation starts, so the target is 1.5 times the current
            // scale; a scale of about 0.267 grows to about 0.4 over 0.2 s.
            var originalMatrix = this.floatingObject.GetValue(Spatial2D.ScalePropertyMeta);

            // remove the shadow
            this.animationService.StartAnimation(
                new SingleTargetAnimation(0, 0.2f),
                this.Properties.Get<float>(ShadowComponent.OpacityPropertyMeta));

            // fade out the floating element
            this.animationService.StartAnimation(
                new Vector2TargetAnimation(originalMatrix * 1.5f, 0.2f, new QuadraticEase(EasingMode.EaseIn)),
                this.floatingObject.Properties.Get<Vector2>(Spatial2D.ScalePropertyMeta));

            // At 0.1 s the tint fade is the shortest exit animation, and its completion destroys
            // the object, so destruction comes before the 0.2 s shadow and scale animations would
            // finish.
            this.animationService.StartAnimation(
                new ColorTargetAnimation(Color.White * 0.0f, 0.1f, new QuadraticEase(EasingMode.EaseIn)),
                this.floatingObject.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta))
                .AnimationFinished += (s, e) => this.Destroy();
        }

        public void Tick(GameTime gameTime)
        {
            // Below zoom 0.55 the portrait grows linearly as the zoom falls: at 0 it is 800, at
            // 0.275 it is (1 - 0.5) * 550 + 250 = 525, and at 0.55 it meets the fixed 250 used
            // from there up.
            if (this.cameraController.ZoomLevel < 0.55f)
            {
                this.imageComponent.Size = new Vector2(
                    (1 - (this.cameraController.ZoomLevel / 0.55f)) * 550 + 250);
            }
            else
            {
                this.imageComponent.Size = new Vector2(250);
            }
        }

        public float Position
        {
            get
            {
                return this.position;
            }
        }
    }
}
