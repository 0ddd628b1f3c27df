/*
 * Draws a giant as a placeholder sprite on the rim of the planet and keeps it in step with the
 * model. The constructor subscribes to the model's position, health, ambassador-collection and
 * animation events, and each handler updates the sprite, the spatial transform or the child
 * objects. Position becomes a point just under sea level, and health sets the sprite tint. Each
 * added ambassador gets a grounded child representation, which is kept in a dictionary so it can
 * be destroyed when the ambassador is removed. A ThoughtManager is created in OnLoad and disposed
 * in OnUnload, so unloading relies on a prior load.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;


using Reus.Model;
using Reus.Model.Giants;

using Reus.View.Ambassadors;

using Microsoft.Xna.Framework;

using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Giants
{
    /// <summary>
    /// Defines a class that describes the view of a Giant
    /// </summary>
    internal class DefaultGiantRepresentation : GiantRepresentation
    {
        #region Private fields

        protected StaticSpriteComponent sprite; // Made available to Giants specific classes
        private Spatial2D spatial;
        /// <summary>
        /// Removal looks each ambassador up with the indexer, so every removed ambassador must have
        /// been added here first.
        /// </summary>
        private readonly Dictionary<Ambassador, GroundedAmbassadorRepresentation> ambassadors2Representations
            = new Dictionary<Ambassador, GroundedAmbassadorRepresentation>();
        #endregion

        #region Constructor/overrides

        public DefaultGiantRepresentation(Giant model) : base(model)
        {
            this.spatial = new Spatial2D();
            this.Components.AddComponent(spatial);
            this.spatial.Scale = new Vector2(0.2f);

            // The texture name is built from the giant's type, so each type needs its own
            // placeholder texture.
            this.sprite = new StaticSpriteComponent(
                $"Textures/{model.Type}GiantPlaceholder",
                400,
                new Vector2(305, 800));
            this.Components.AddComponent(this.sprite);
            
            model.PropertyChanged[GiantProperties.Position] += (object s, PropertyChangedEventArgs<GiantProperties> e) =>
                {
                    UpdatePositionFromModel();
                };
            model.PropertyChanged[GiantProperties.Health] += this.OnHealthChanged;
            
            model.Ambassadors.CollectionChanged += OnAmbassadorsChanged;
            model.Animation.PlayAnimation += this.OnPlayAnimation;

            // The position handler fires only on later changes, so the initial placement is done
            // here.
            UpdatePositionFromModel();
        }

        private void OnPlayAnimation(object sender, PlayAnimationEventArgs e)
        {
            e.Context.IsValid = false; // No animation for this placeholder class
        }

        private void OnAmbassadorsChanged(
            object sender,
            NotifyCollectionChangedEventArgs e)
        {
            // Removals run before additions, so a Replace that swaps an ambassador for itself
            // frees the key before Add, which would otherwise throw on a duplicate.
            if (e.OldItems != null)
            {
                foreach (Ambassador ambassador in e.OldItems)
                {
                    this.ambassadors2Representations[ambassador].Destroy();
                    this.ambassadors2Representations.Remove(ambassador);
                }
            }

            if (e.NewItems != null)
            {
                foreach (Ambassador ambassador in e.NewItems)
                {
                    var representation = new GroundedAmbassadorRepresentation(ambassador);
                    this.ambassadors2Representations.Add(ambassador, representation);

                    // Adding the representation to Children makes it part of this giant's object
                    // hierarchy.
                    this.Children.Add(representation);
                }
            }
        }

        #endregion

        #region Publics
        public float Height { get { return 100; } }

        private ThoughtManager Thoughts { get; set; }

        #endregion

        #region Private members

        private void OnHealthChanged(object sender, PropertyChangedEventArgs<GiantProperties> e)
        {
            // Health drives the green and blue channels: 1 gives white, 0.5 gives Color(1, 0.5,
            // 0.5), and 0 or below is clamped to pure red and starts the Dead animation.
            float green = Math.Max(this.Model.Health, 0f);
            sprite.TintColor = new Color(1f, green, green);

            if (this.Model.Health <= 0)
                this.Model.Animation.Play("Dead", 0.3f, false, true);
        }

        private void UpdatePositionFromModel()
        {
            // Position is a fraction of a full turn, so 0.25 gives angle π/2 and unit vector (0,
            // 1). That vector is scaled by SeaLevel - 2, which places the giant two units inside
            // sea level.
            var angle = MathHelper.TwoPi * this.Model.Position;
            this.spatial.Position = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle))
                                     * (this.Model.Planet.SeaLevel - 2);
            // The rotation trails the radial angle by a quarter turn, so at Position 0.25 it is 0.
            this.spatial.Rotation = angle - MathHelper.PiOver2;
        }
        #endregion

        #region Implementation of IHitTestable

        public override bool HitTest(Vector2 worldPosition)
        {
            // The hit test checks the sprite's alpha against 0.9 instead of testing its whole
            // rectangle.
            return this.sprite.HitTestAlpha(worldPosition, 0.9f);
        }

        #endregion

        #region Implementation of GiantRepresentation

        protected override void OnUnload()
        {
            base.OnUnload();

            // Thoughts is assigned only in OnLoad, so it is null if the object is unloaded without
            // ever having been loaded.
            Thoughts.Dispose();
        }

        public override Layers Layer
        {
            // The layer lives on the sprite as an int and is cast to and from Layers.
            get { return (Layers)this.sprite.Layer; }
            protected set { this.sprite.Layer = (int)value; }
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            this.Thoughts = new ThoughtManager(this);
        }
        #endregion
    }
}
