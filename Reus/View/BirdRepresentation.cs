/*
 * Animates a small bird sprite that circles the coordinate origin, keeping its distance from the
 * origin near a slowly drifting target height. The constructor places, scales and sometimes
 * mirrors the sprite. OnLoad registers the bird with the ticker and starts its looping wing
 * animation, and OnUnload removes that ticker entry. Each Tick may switch the state at random,
 * moves the target height according to the state, sets the animation speed, and then steps the
 * bird along its circle.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Collections;
using QuaviBex.Extensions;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View
{
	class BirdRepresentation : GameObject2D, ISynchronousTickable
	{
		enum BirdState { Resting, Flapping, Soaring }

		/// <summary>
		/// Bounds for preferredHeight, measured as distance from the origin.
		/// </summary>
		readonly float minHeight = 630f;
		readonly float maxHeight = 680f;

		IndexedListNode<ISynchronousTickable> tickerEntry;

		TextureAtlasSpriteComponent sprite;
		AnimationController animController;
		Spatial2D position;

		float preferredHeight = 635f;
		bool shy;
		float life;

		BirdState state = BirdState.Flapping;
		float randomSpeed = 1f;

		public BirdRepresentation(Vector2 position, bool shy = false)
		{
			this.shy = shy;
			this.position = new Spatial2D(position);
			this.Components.AddComponent(this.position);
			this.position.Scale = new Vector2(0.2f);

			// Half of the birds are mirrored; the sign of Scale.X also decides which way the bird
			// circles in Tick.
			if(RandomHelper.NextBool())
				this.position.Scale = new Vector2(this.position.Scale.X * -1, this.position.Scale.Y);

			this.randomSpeed = (float)RandomHelper.NextDouble(0.8, 1.3);

			this.sprite = new TextureAtlasSpriteComponent("Textures/Support/Support", "bird_1", 2500);
			this.Components.AddComponent(this.sprite);
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			// The returned entry is kept so OnUnload can take the bird off the ticker.
			this.tickerEntry = this.Ticker.RegisterTickable(this);

			var anim = new AnimationClip<TextureAtlasSprite>(this.sprite.Atlas.Animations["NewAnim"], LoopBehavior.Loop);
			
			this.animController = this.AnimationService.StartAnimation(anim, this.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));
		}
		protected override void OnUnload()
		{
			this.tickerEntry.Remove();

			base.OnUnload();
		}

		public void Tick(GameTime gameTime)
		{
			//0.5% chance for behavioral change
			if (RandomHelper.NextDouble(0, 1) < 0.005f)
				this.state = RandomHelper.NextEnum<Reus.View.BirdRepresentation.BirdState>();

			//Update soaring offsets
			if (this.state == BirdState.Flapping)
			{
				// The bound is checked before the step, so the height can end up to one step past
				// maxHeight or minHeight.
				if (this.preferredHeight < this.maxHeight)
					this.preferredHeight += 5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
			}
			else
			{
				if (this.preferredHeight > this.minHeight)
					this.preferredHeight -= 5f * (float)gameTime.ElapsedGameTime.TotalSeconds;
			}


			//Handle animations
			switch (this.state)
			{
				case BirdState.Flapping:
					this.animController.Resume();
					this.animController.Speed = 1.5f;
					break;
				case BirdState.Resting:
					this.animController.Resume();
					this.animController.Speed = 1f;
					break;
				// Soaring freezes the wings on the clip's first frame.
				case BirdState.Soaring:
					this.animController.Pause();
					this.animController.Time = TimeSpan.Zero;
					break;
			}


			//Update position
			float rotation = (float)Math.Atan2(this.position.Position.Y, this.position.Position.X);
			// distance is the bird's radius from the origin; the sprite is turned by the angle
			// minus a quarter turn so that its local up axis points away from the origin.
			float distance = (float)this.position.Position.Length();

			this.Properties.SetValue(Spatial2D.RotationPropertyMeta, rotation - MathHelper.PiOver2);

			var move = Vector2.Zero;
			move.X = 14;
			// The radial part pulls the bird toward preferredHeight at half the gap per second;
			// for example, a height of 635 and a distance of 645 give -5, which moves the bird
			// inward.
			move.Y = (float)((this.preferredHeight - distance) * 0.5);

			move *= this.randomSpeed;

			move.X = move.X * Math.Sign(this.position.Scale.X);

			var rot = VectorEx.Rotate(move, rotation - MathHelper.PiOver2);

			rot *= (float)(gameTime.ElapsedGameTime.TotalSeconds);

			this.position.Position = new Vector2(this.position.Position.X + rot.X, this.position.Position.Y + rot.Y);
			this.life += (float)gameTime.ElapsedGameTime.TotalSeconds;
		}

	}
}
