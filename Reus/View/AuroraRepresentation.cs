/*
 * Shows one aurora as a particle tail that follows the aurora's moving position on the surface.
 * The constructor adds a surface mover raised 70 units, a 0.3 scale and a particle system. OnLoad
 * registers with the ticker and adds a graphics child anchored at the aurora's start patch. Each
 * tick copies the model's position onto the mover.
 */
using System;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Game;
using QuaviBex.Game2D;


namespace Reus.View
{
	public class AuroraRepresentation : GameObject, ISynchronousTickable
	{
		protected IndexedListNode<ISynchronousTickable> tickerEntry;
		public Aurora Model { get; private set; }
		
		private GameObject graphics;

		public AuroraRepresentation(Aurora aurora)
		{
			var particles = new ParticleSystemComponent("Particles/Particles/aurora_tail", 3000, 0);
			var mover = new SurfacePositionComponent(true);

			mover.VerticalDisplacement = 70f;
			this.Components.AddComponent(mover);
			this.SetValue("Scale", new Vector2(0.3f));



			// The particle component is set to destroy itself one second after it runs out of
			// particles.
			particles.DestroyOnEmpty = true;
			particles.DestroyOnEmptyAfter = TimeSpan.FromSeconds(1);
			this.Components.AddComponent(particles);

			this.Model = aurora;
			
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			this.tickerEntry = Environment.Services.GetService<Ticker>().RegisterTickable(this);

			graphics = new GameObject("Aurora.Graphics");
			var graphicsMover = new SurfacePositionComponent(this.Model.Start, 0.5f, 0.5f, true);

			graphics.Components.AddComponent(graphicsMover);
			
			Children.Add(graphics);
		}

		protected override void OnUnload()
		{
			// This removes the ticker entry made in OnLoad, so Tick stops once the object is
			// unloaded.
			this.tickerEntry.Remove();
			base.OnUnload();
		}

		public void Highlight(bool highlight)
		{
		}

		/// <summary>
		/// Returns false before load, because graphics is only created in OnLoad. It also returns
		/// false when the graphics child has no StaticSpriteComponent, and none is added in this
		/// class.
		/// </summary>
		public bool HitTest(Vector2 worldPosition)
		{
			if (!IsLoaded)
				return false;

			var sprite = this.graphics.Components.FindComponent<StaticSpriteComponent>();
			return sprite != null && sprite.HitTest(worldPosition);
		}

		public Patch Patch { get { return this.Model.Start; } }

		public void Tick(GameTime gameTime)
		{
			MoveAurora() ;
		}

		public void MoveAurora()
		{
			// Only this object's own mover follows the model. The graphics child's mover stays at
			// the start patch.
			if (this.Components.FindComponent<SurfacePositionComponent>() != null)
				this.Components.FindComponent<SurfacePositionComponent>().HorizontalPosition = this.Model.Position;

		}

	}
}
