/*
 * Builds a static scene object for a piece of junk. It places the object at the junk's surface
 * location and draws one atlas sprite. It attaches a smoke particle system and a composite
 * renderer on the same layer as the sprite, and sets a one-ninth scale. Nothing is updated after
 * construction.
 */
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Civilizations
{
	public class JunkRepresentation : GameObject, IRepresentation<Junk>
	{
		public Junk Model { get; set; }
		private SurfacePositionComponent positionComponent;
		private TextureAtlasSpriteComponent sprite;

		public JunkRepresentation(Junk junk)
		{
			Model = junk;

			//create the position component
			positionComponent = new SurfacePositionComponent(true);
			Components.AddComponent(positionComponent);
			positionComponent.HorizontalPosition = Model.Location.X;
			positionComponent.VerticalPosition = Model.Location.Y;
			// The scale is one ninth on both axes, so the sprite keeps its proportions; the same
			// value is also stored as the object's "Scale" below.
			positionComponent.Scale = new Vector2(1.0f / 9.0f);

			sprite = new TextureAtlasSpriteComponent("Textures/Buildings/Buildings", @"Other/civstuff_filth", 0);
			Components.AddComponent(sprite);
			sprite.Layer = 2500;

			var smellyParticles = new ParticleSystemComponent(@"Particles/Particles/smellysmoke", 2500, 0f);
			Components.AddComponent(smellyParticles);
			Components.AddComponent(new CompositRenderableComponent(2500));

			SetValue("Scale", new Vector2(1.0f / 9.0f));
		}
	}
}
