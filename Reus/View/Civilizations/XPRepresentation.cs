/*
 * Shows one experience icon for a civilization. The icon starts at the civilization's center on
 * the surface and sinks one unit of vertical displacement per tick until it destroys itself. It
 * registers with the Ticker when loaded and unregisters when unloaded, so Tick runs only while it
 * is in the scene.
 */
namespace Reus.View.Civilizations
{
    using Reus.View.Components;
    using Microsoft.Xna.Framework;
    using Model.Civilizations;
    using Reus.View.Components;
    using QuaviBex;
    using QuaviBex.Collections;
    using QuaviBex.Game;
    using QuaviBex.Game2D;
    using System;
    using System.Collections.Generic;

    internal class XPRepresentation : GameObject, ISynchronousTickable
    {
        private const float Scale = 0.08888889f;

        private IndexedListNode<ISynchronousTickable> tickerEntry;

        private SurfacePositionComponent location;

        private Spatial2D bodyTransform;

        private readonly TextureAtlasSpriteComponent bodySprite;

        private readonly TextureAtlasSpriteComponent clothSprite;

        private readonly TextureAtlasSpriteComponent toolSprite;

        private SurfacePositionComponent positionComponent;

        private Vector2 scale;

        private GameObject2D fireParticle;

        private readonly float speed = 1f;

        private float offset = QuaviBex.RandomHelper.NextFloat() * 2 * (float)Math.PI;

        private readonly Vector2 goal = new Vector2(0f, 0f);

        private string[] tools;

        public XPRepresentation(Civilization civ, XPType xpType)
        {

            // The path is built from the XPType name, so each member needs a texture of the same
            // name under Textures/Kindergarten.
            string xpPic = "Textures/Kindergarten/" + xpType.ToString();

            this.Components.AddComponent(new UpOrientedStaticSpriteComponent(xpPic, 3500, new Vector2(64f, 64f)));
            Location = new SurfacePositionComponent(civ.Center, 0f, 0f, true, 1f);
            this.Components.AddComponent(Location);
            Location.Scale = new Vector2(0.1f, 0.1f);
        }

        public SurfacePositionComponent Location
        {
            get
            {
                return this.location;
            }
            set
            {
                this.location = value;
            }
        }

        public Spatial2D BodyTransform
        {
            get
            {
                return this.bodyTransform;
            }
            set
            {
                this.bodyTransform = value;
            }
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            this.tickerEntry = this.Environment.Services.GetService<Ticker>().RegisterTickable(this);
        }


        protected override void OnUnload()
        {
            // Unregistering here stops the Ticker from calling Tick on an unloaded icon.
            this.tickerEntry.Remove();

            base.OnUnload();
        }

        public void Tick(GameTime gameTime)
        {
            // The drop is per tick and not scaled by elapsed time, so the sinking speed follows
            // the tick rate.
            Location.VerticalDisplacement = Location.VerticalDisplacement - 1f;
            // Destroyed on the first tick that takes it below -500; starting from 0, that is the
            // 501st tick.
            if(Location.VerticalDisplacement < -500)
                Destroy();

        }

    }
}
