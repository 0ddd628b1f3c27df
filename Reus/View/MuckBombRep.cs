/*
 * ViewItemRep is a game object that holds an IViewItem as its model. MuckBombRep shows a thrown
 * muck bomb. The outer object has its own surface position, which Tick sets from the model's
 * position and an arc height. A child object carries the sprite, which spins and grows or shrinks.
 * OnLoad starts the looping sprite animation and registers for ticks; OnUnload unregisters;
 * FadeOut tints the sprite to transparent and then destroys the object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex;
using QuaviBex.Animation;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Reus.View.Common;
using Reus.View.Components;
using Reus.Model.Civilizations;
using Reus.Settings.Model;
using Reus.Model;
using Reus.Actions;
using QuaviBex.Collections;
using QuaviBex.Animation.Transitions;

namespace Reus.View
{
	internal abstract class ViewItemRep : GameObject, IRepresentation<IViewItem>
	{
		private readonly IViewItem viewItem;

		public ViewItemRep(IViewItem item)
		{
			this.viewItem = item;
		}

		public IViewItem Model { get { return this.viewItem; } }
	}

	internal class MuckBombRep : ViewItemRep, ISynchronousTickable
	{
		#region Constants

		private const float StartHeight = 10f;
		/// <summary>
		/// Base sprite scale, 9/81 ≈ 0.111; Tick multiplies it by the grow/shrink factor.
		/// </summary>
		private const float Scale = 9f/81f;

		#endregion
		#region Fields

		private IndexedListNode<ISynchronousTickable> tickerEntry;

		private readonly SurfacePositionComponent surfacePositionComponent;
		private readonly TextureAtlasSpriteComponent spriteComponent;
		private readonly Spatial2D worldPositionComponent;

		private GameObject bombObject;

		private readonly float totalDist;

		#endregion

		#region Model

		public MuckBomb Model
		{
			get { return (MuckBomb)base.Model; }
		}

		#endregion

		public MuckBombRep(MuckBomb item)
			: base(item)
		{
			// Gaps over 0.5 are folded to the shorter way round a circle of length 1, then
			// converted to patches: 0.1 to 0.9 gives 0.8, then 0.2, times 40 patches = 8.
			this.totalDist = Math.Abs(item.GoalPosition - item.Position);
			if( this.totalDist > 0.5f)
				this.totalDist = 1f - this.totalDist;
			this.totalDist *= item.Planet.PlanetPatchCount;

			// Create my own surface position component so that animation doesn't alter it.
			this.surfacePositionComponent = new SurfacePositionComponent(item.Position, 0.5f, true, 1f);
			this.Components.AddComponent(this.surfacePositionComponent);

			//Create the real muckbomb that is being animated on the ground
			bombObject = new QuaviBex.Game.GameObject("Muckbomb");

			this.spriteComponent = new TextureAtlasSpriteComponent("Textures/Particles/particlesprites", 2500);
			this.worldPositionComponent = new Spatial2D();

			bombObject.Components.AddComponent(this.worldPositionComponent);
			bombObject.Components.AddComponent(this.spriteComponent);

			this.Children.Add(bombObject);
			this.worldPositionComponent.Scale = new Vector2(Scale);
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			IAnimationService animationService = this.Environment.Services.GetService<IAnimationService>();

			animationService.StartAnimation(new AnimationClip<TextureAtlasSprite>(this.spriteComponent.Atlas.Animations["muckbomb_anim"], LoopBehavior.Loop),
				this.bombObject.Properties.Get<TextureAtlasSprite>(TextureAtlasSpriteComponent.SpritePropertyMeta));

			this.tickerEntry = this.Environment.Services.GetService<QuaviBex.Game2D.Ticker>().RegisterTickable(this);
		}
		protected override void OnUnload()
		{
			this.tickerEntry.Remove();
			base.OnUnload();
		}

		#region ISynchronousTickable members

		public void Tick(GameTime gameTime)
		{
			this.surfacePositionComponent.HorizontalPosition = this.Model.Position;
			// Height is (sin((0.2+0.6(1-r))π) - sin(0.2π)) × 10 × totalDist. It is zero at r=0 and
			// at r=1, because sin(0.8π)=sin(0.2π), and it peaks at r=0.5 at about 4.12 ×
			// totalDist, so longer throws arc higher.
			this.surfacePositionComponent.VerticalDisplacement = (float)(Math.Sin((0.2 + 0.6*(1-this.Model.RatioTravelled)) * Math.PI) - Math.Sin(0.2*Math.PI))* StartHeight * this.totalDist;
			// One full turn per second of game time.
			this.worldPositionComponent.Rotation += MathHelper.TwoPi * (float)gameTime.ElapsedGameTime.TotalSeconds;

			float sx = 1f;
			float sy = 1f;

			// Grows from a quarter to full size over the first 10% of the trip and shrinks back
			// over the last 10%: r=0.05 gives (1+1.5)/4 = 0.625.
			if (this.Model.RatioTravelled < 0.1f)
			{
				sx = (1 + 3 * this.Model.RatioTravelled / 0.1f) / 4;
				sy = sx;
			}
			if (this.Model.RatioTravelled > 0.9f)
			{
				sx = (1 + 3 * (1f - this.Model.RatioTravelled) / 0.1f) / 4;
				sy = sx;
			}

			this.worldPositionComponent.Scale = new Vector2(sx, sy) * Scale;
		}
		#endregion

		public void FadeOut()
		{
			IAnimationService animationService = this.Environment.Services.GetService<IAnimationService>();

			// Fades the tint from white to transparent, with a duration argument of 0.1; the
			// object is destroyed only when the animation finishes.
			ColorFromToAnimation animation = new ColorFromToAnimation(Color.White, Color.Transparent, 0.1f);

			animationService.StartAnimation(animation, this.bombObject.Properties.Get<Color>(SpriteComponent.TintColorPropertyMeta))
				.AnimationFinished += (s,e) => this.Destroy();

		}
	}

}
