/*
 * Shows an egg resting on a planet patch and animates it over the egg's lifetime. The outer object
 * holds the patch placement, and a child "Graphics" object carries the sprite that the position,
 * tint and scale animations target. On load, a freshly spawned egg slides in from a 200 offset
 * while fading in, and then starts its drop if it has a finite die time. An egg that already
 * existed starts dropping at once, from the point its age implies. Highlight and HitTest do
 * nothing until the egg is loaded.
 */
using System;

using QuaviBex;

using Reus.Model;

using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;

using Reus.View.Common;
using Reus.View.Components;

using Reus.Model.Eggs;

using QuaviBex.Game;
using QuaviBex.Game2D;

using Microsoft.Xna.Framework;

namespace Reus.View.Giants
{
    public class EggRepresentation : GameObject, IItemRepresentation<Egg>
    {
        /// <summary>
        /// This is the normal sprite scale; highlighting grows it to 1/15.
        /// </summary>
        private const float DefaultImageScale = 1f / 18;
        
        private readonly bool justSpawned;
        private readonly Egg model;

        public Egg Model { get { return this.model; } }

        public GameObject Graphics { get; private set; }
        
        public EggRepresentation(Egg egg, bool justSpawned)
        {
            this.justSpawned = justSpawned;
            this.model = egg;

            // Placement on the patch sits on this object, so the animations below move only the
            // Graphics child.
            this.Components.AddComponent(new SurfacePositionComponent(this.Model.Patch, 0.5f, 0.95f, true));

            this.Graphics = new GameObject("Graphics");
            this.Graphics.Components.AddComponent(new Spatial2D(Vector2.Zero, 0, new Vector2(DefaultImageScale), 0));
            this.Graphics.Components.AddComponent(new StaticSpriteComponent("Textures/Eggs/spotty", 600, new Vector2(375, 810)));

            this.Children.Add(this.Graphics);
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            Planet planet = Environment.Services.GetService<Planet>();
            IAnimationService animationService = Environment.Services.GetService<IAnimationService>();

            // Only a new egg gets the entry slide and fade.
            if (this.justSpawned)
            {
                var move = new Vector2FromToAnimation(new Vector2(0, 200), Vector2.Zero, 0.7f, new QuarticEase(EasingMode.EaseInOut));
                AnimationController controller = animationService.StartAnimation(
                    move,
                    this.Graphics.Properties.Get<Vector2>(Spatial2D.PositionPropertyMeta));

                // An egg whose DieTime is TimeSpan.MaxValue never begins dropping after its entry
                // slide.
                if (this.model.DieTime < TimeSpan.MaxValue)
                {
                    controller.AnimationFinished += (object s, AnimationFinishedEventArgs e) =>
                    {
                        StartDropAnimation(animationService, planet);
                    };
                }

                // The 0.4 s fade-in runs alongside the 0.7 s slide, not after it.
                var tint = new ColorFromToAnimation(Color.Transparent, Color.White, 0.4f);
                animationService.StartAnimation(
                    tint,
                    this.Graphics.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta));
            }
            else
            {
                StartDropAnimation(animationService, planet);
            }
        }

        private void StartDropAnimation(IAnimationService animationService, Planet planet)
        {
            // The drop resumes from the fraction of lifetime already spent. With spawn at 10 s,
            // death at 30 s and game time at 15 s, passedAmount is 5/20 = 0.25. The Graphics
            // offset then goes from y = -8.75 to -35 over the remaining 15 s.
            TimeSpan passed = planet.GameTime - this.model.SpawnTime;
            float passedAmount = (float)(passed.TotalSeconds / (this.model.DieTime - this.model.SpawnTime).TotalSeconds);

            var drop = new Vector2FromToAnimation(
                new Vector2(0, -passedAmount * 35),
                new Vector2(0, -35),
                (float)((1 - passedAmount) * (this.model.DieTime - this.model.SpawnTime).TotalSeconds),
                new QuadraticEase());
            animationService.StartAnimation(
                drop,
                this.Graphics.Properties.Get<Vector2>(Spatial2D.PositionPropertyMeta),
                new ComposeAnimationTransition());
        }

        #region Public implementation of IItemRepresentation<Egg>

        public IItem Item { get { return this.model; } }

        /// <summary>
        /// Highlight animates the Graphics scale over 0.1 s, to 1/15 when on and back to the
        /// default 1/18 when off.
        /// </summary>
        public void Highlight(bool highlight)
        {
            if (!this.IsLoaded)
                return;

            IAnimationService animationService = Environment.Services.GetService<IAnimationService>();
            IAnimation<Vector2> animation = highlight ?
                new Vector2TargetAnimation(new Vector2(1 / 15f), 0.1f) :
                new Vector2TargetAnimation(new Vector2(DefaultImageScale), 0.1f);
            animationService.StartAnimation(
                animation,
                this.Graphics.Properties.Get<Vector2>(Spatial2D.ScalePropertyMeta));
        }

        public bool HitTest(Vector2 worldPosition)
        {
            if (!this.IsLoaded)
                return false;

            // The sprite component is looked up by type on every call.
            return this.Graphics.Components.FindComponent<StaticSpriteComponent>().HitTest(worldPosition);
        }

        #endregion
        
        public Patch Patch { get { return this.model.Patch; } }
    }
}
