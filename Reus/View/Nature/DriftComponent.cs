/*
 * Makes its owner wander randomly around a rest point by nudging either a surface displacement or
 * a 2D position on each tick. After loading, it finds the owner's TransformComponent and registers
 * with the ticker. Each Tick adds a random acceleration plus a pull back toward zero to a
 * velocity, clamps that velocity to ±strength, and moves the transform by it. Owners whose
 * transform is neither a SurfacePositionComponent nor a Spatial2D are left untouched.
 */
using Reus.View.Components;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Game2D;
using System.Collections.Generic;
using QuaviBex.Extensions;

namespace Reus.View.Nature
{
	public class DriftComponent : GameComponent2D, ISynchronousTickable
	{
		List<SpriteComponent> listenObjects;

		private TransformComponent transform;
		private float dX;
		private float dY = 0.0f;
		private float strength;
		IndexedListNode<ISynchronousTickable> tickerEntry;

		public DriftComponent(float driftStrength)
		{
			this.strength = driftStrength;
		}

		protected internal override void AfterLoad()
		{
			base.AfterLoad();

			this.transform = this.Owner.Components.FindComponent<TransformComponent>();
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			this.tickerEntry = this.Ticker.RegisterTickable(this);
		}
		protected override void OnUnload()
		{
			base.OnUnload();

			this.tickerEntry.Remove();
		}

		public void Tick(GameTime gameTime)
		{
			//Update position
			if (this.transform is SurfacePositionComponent)
			{
				var tr = (this.transform as SurfacePositionComponent);
				double dt = gameTime.ElapsedGameTime.TotalSeconds;
				// The acceleration is strength times a random term between -3 and 3, minus half
				// the current offset; for example, strength 2 and offset 4 with a zero draw give
				// -4 per second.
				this.dX += (float)dt * this.strength * (3 * RandomHelper.NextFloat(-1, 1) - tr.HorizontalDisplacement / 2);
				this.dY += (float)dt * this.strength * (3 * RandomHelper.NextFloat(-1, 1) - tr.VerticalDisplacement / 2);

				this.dX = MathHelper.Clamp(this.dX, -this.strength, this.strength);
				this.dY = MathHelper.Clamp(this.dY, -this.strength, this.strength);

				tr.HorizontalDisplacement += (float)dt * this.dX;
				tr.VerticalDisplacement += (float)dt * this.dY;
			}
			else if (this.transform is Spatial2D)
			{
				var tr = (this.transform as Spatial2D);
				double dt = gameTime.ElapsedGameTime.TotalSeconds;
				// Here the pull is toward position (0, 0), since Position itself serves as the
				// offset.
				this.dX += (float)dt * this.strength * (3 * RandomHelper.NextFloat(-1, 1) - tr.Position.X / 2);
				this.dY += (float)dt * this.strength * (3 * RandomHelper.NextFloat(-1, 1) - tr.Position.Y / 2);

				this.dX = MathHelper.Clamp(this.dX, -this.strength, this.strength);
				this.dY = MathHelper.Clamp(this.dY, -this.strength, this.strength);

				tr.Position += new Vector2((float)dt * this.dX, (float)dt * this.dY);
			}
		}
	}
}
