/*
 * Draws a short-lived tinted particle orb that travels from a source surface position toward a
 * destination. The orb takes over the source position component as its own and adds a particle
 * child when it loads. Once loaded it registers with the ticker, and each Tick advances its own
 * life clock. As life passes fixed thresholds, Tick starts a rise, then a horizontal slide to the
 * destination, then a fall back to the surface. After ten seconds the object destroys itself, and
 * unloading removes it from the ticker.
 */
namespace Reus.View.Nature
{
    using Reus.View.Components;
    using Microsoft.Xna.Framework;
    using QuaviBex;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Collections;
    using QuaviBex.Game;
    using QuaviBex.Game2D;
    using System;
    using System.Collections.Generic;

    internal class AssetOrbRepresentation : GameObject, ISynchronousTickable
    {
        private Random random;
        private TextureAtlasSpriteComponent sprite;
        private SurfacePositionComponent positionComponent;
        private SurfacePositionComponent destination;
        private IndexedListNode<ISynchronousTickable> tickerEntry;
        private IAnimationService animationService;

        private Color color;
        private TimeSpan life;

        private bool _startedAscend;
        private bool _startedSlide;
        private bool _startedDescend;

        /// <summary>
        /// Picks one colour from the list through RandomHelper when the list is non-empty; a null
        /// or empty list falls back to Magenta.
        /// </summary>
        public AssetOrbRepresentation(SurfacePositionComponent source, SurfacePositionComponent destination, List<Color> colors = null)
            : this(source, destination, colors != null && colors.Count != 0 ? colors[RandomHelper.NextInt32(0, colors.Count)] : Color.Magenta)
        {
        }

        public AssetOrbRepresentation(SurfacePositionComponent source, SurfacePositionComponent destination, Color color)
        {
            this.color = color;
            this.random = new Random();
            this.life = TimeSpan.Zero;


            // The source component itself becomes this object's position, so later animations move
            // that same instance.
            this.positionComponent = source;
            Components.AddComponent(this.positionComponent);

            // Only the destination's HorizontalPosition is read, and only when the slide starts,
            // so later changes to it are picked up until then.
            this.destination = destination;

            // Shrinks the orb to one ninth of its normal size on both axes.
            this.positionComponent.Scale = new Vector2(1f / 9f);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            // The returned node is kept so OnUnload can remove this object from the ticker; Tick
            // is only called once this registration exists.
            this.tickerEntry = Environment.Services.GetService<Ticker>().RegisterTickable(this);
            this.animationService = Environment.Services.GetService<IAnimationService>();

            GameObject orb = new GameObject();

            // The particles stop emitting at 4.8 s, just before the descent started at 4 s ends at
            // about 5.2 s. DestroyOnEmpty then removes the child one second after the system has
            // emptied.
            ParticleSystemComponent particles = new ParticleSystemComponent(@"Particles/Particles/assetorb_silverorb3", 2500, 0);
            particles.DisableTime = TimeSpan.FromSeconds(4.8f);
            orb.Components.AddComponent(particles);
            orb.Components.AddComponent(new Spatial2D());
            particles.DestroyOnEmpty = true;
            particles.DestroyOnEmptyAfter = TimeSpan.FromSeconds(1d);
            particles.TintColor = this.color;

            this.Children.Add(orb);
        }

        /// <summary>
        /// Raises the vertical displacement by 40 over 2.4 s from its current value. Retain keeps
        /// the raised height once the animation ends.
        /// </summary>
        private void StartAscend()
        {
            // A null animation service skips the animation, but Tick still marks the step as
            // started.
            if (this.animationService != null)
            {
                SingleFromToAnimation SimpleAscend = new SingleFromToAnimation(
                    from: this.positionComponent.VerticalDisplacement,
                    to: this.positionComponent.VerticalDisplacement + 40,
                    duration: 2.4f,
                    easingFunction: new SineEase(),
                    endBehavior: EndBehavior.Retain);

                this.animationService.StartAnimation(
                    timeline: SimpleAscend,
                    property: this.Properties.Get<float>(SurfacePositionComponent.VerticalDisplacementPropertyMeta),
                    transition: null);
            }
        }

        /// <summary>
        /// Starts from whatever height the ascent reached and eases back to zero with an
        /// accelerating curve over 1.2 s.
        /// </summary>
        private void StartDescend()
        {
            if (this.animationService != null)
            {
                SingleFromToAnimation descend = new SingleFromToAnimation(
                    from: positionComponent.VerticalDisplacement,
                    to: 0,
                    duration: 1.2f,
                    easingFunction: new QuadraticEase(EasingMode.EaseIn),
                    endBehavior: EndBehavior.Retain);

                this.animationService.StartAnimation(
                    timeline: descend,
                    property: this.Properties.Get<float>(SurfacePositionComponent.VerticalDisplacementPropertyMeta),
                    transition: null);
            }
        }

        /// <summary>
        /// Moves the horizontal position from its value at this moment to the destination's over
        /// 3.2 s.
        /// </summary>
        private void StartSlide()
        {
            if (this.animationService != null)
            {
                SingleFromToAnimation Slide = new SingleFromToAnimation(
                    from: this.positionComponent.HorizontalPosition,
                    to: destination.HorizontalPosition,
                    duration: 3.2f,
                    easingFunction: new SineEase(),
                    endBehavior: EndBehavior.Retain);

                animationService.StartAnimation(
                    timeline: Slide,
                    property: this.Properties.Get<float>(SurfacePositionComponent.HorizontalPositionPropertyMeta),
                    transition: null);
            }
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            this.tickerEntry.Remove();
        }

        /// <summary>
        /// The flags make each phase start only once. Example timeline: the ascent starts after
        /// 0.64 s and ends near 3.04 s. The slide starts after 1.44 s and ends near 4.64 s. The
        /// descent starts after 4 s and ends near 5.2 s. The object is destroyed once life exceeds
        /// 10 s.
        /// </summary>
        public void Tick(GameTime gameTime)
        {
            if (!_startedAscend && this.life.TotalSeconds > 0.64f)
            {
                StartAscend();
                this._startedAscend = true;
            }

            if (!_startedSlide && this.life.TotalSeconds > 1.44f)
            {
                StartSlide();
                this._startedSlide = true;
            }

            if (!_startedDescend && this.life.TotalSeconds > 4d)
            {
                this.StartDescend();
                this._startedDescend = true;
            }

            if (this.life.TotalSeconds > 10d)
            {
                this.Destroy();
            }

            // Life grows only after the checks, so the first Tick sees zero and starts nothing.
            this.life += gameTime.ElapsedGameTime;
        }
    }
}
