/*
 * Sways the sprites of a game object and its descendants. Just before each sprite renders, it sets
 * a horizontal shear computed from game time and the owner's horizontal surface position.
 * AfterLoad gathers the sprites and subscribes to their render and unload events. When one of
 * those objects unloads, its sprite is dropped and unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.View.Components;

namespace Reus.View.Nature
{
    class WindComponent : GameComponent2D
    {
        private List<SpriteComponent> listenObjects;
        private SurfacePositionComponent transform;
        private float strength;

        public WindComponent(float windStrength)
            : base()
        {
            this.strength = windStrength;
        }

        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            // GetCurrentShear reads its horizontal position, so the owner is expected to carry a
            // SurfacePositionComponent.
            transform = Owner.Components.FindComponent<SurfacePositionComponent>();

            // Takes the first SpriteComponent of the owner and of each object returned by
            // GetSelfAndDescendants(true); objects without a sprite are skipped.
            this.listenObjects = (new GameObject[] { Owner }).Concat(this.Owner.GetSelfAndDescendants(true))
                                                              .Where(obj => obj.Components.HasComponent<SpriteComponent>())
                                                              .Select(obj => obj.Components.FindComponent<SpriteComponent>())
                                                              .ToList();

            foreach(SpriteComponent sprite in listenObjects)
            {
                sprite.BeforeRender += BeforeComponentRender;
                sprite.Owner.Unloaded += OnObjectUnloaded;
            }
        }

        /// <summary>
        /// Finds the sprite from the unloading object, so it must still carry that component.
        /// </summary>
        private void OnObjectUnloaded(object sender, EventArgs e)
        {
            var spriteComponent = ((GameObject)sender).Components.FindComponent<SpriteComponent>();
            this.listenObjects.Remove(spriteComponent);
            this.Unsubscribe(spriteComponent);
        }

        private void Unsubscribe(SpriteComponent sprite)
        {
             sprite.BeforeRender -= BeforeComponentRender;
             sprite.Owner.Unloaded -= OnObjectUnloaded;
        }

        private void BeforeComponentRender(object sender, EventArgs e)
        {
            var component = (SpriteComponent)sender;
            // At any one moment every sprite of this owner gets the same shear.
            component.Shear = GetCurrentShear();
        }

        public Vector2 GetCurrentShear()
        {
            double offset = (double)transform.HorizontalPosition;
            // The shear is sin(2t + 100x) times the strength, with t in seconds and x the
            // horizontal position. For example, at t = 0 and x = 0 it is 0, and the peak is
            // ±strength. The position shifts the phase, so owners at different positions do not
            // sway in step.
            return new Vector2((float)(Math.Sin(this.Ticker.CurrentGameTime.TotalGameTime.TotalSeconds * 2 + offset * 100) * strength), 0f);
        }
    }
}
