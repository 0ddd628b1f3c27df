/*
 * Draws registered shadows as one renderable, at layer 1502 unless a subclass overrides it.
 * Shadows add and remove themselves. Each render draws every shadow with positive opacity at its
 * transform's world position and rotation, sized by its sprite, the world scale and its own scale,
 * and tinted white at its opacity.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Components
{
	/// <summary>
	/// Draws all shadows on the surface in one layer, just above the ground and below every object,
	/// so no object is darkened by its neighbour's shadow.
	/// </summary>
	public class ShadowManager : GameComponent2D, IShadowService, IRenderable2D
	{
		private readonly List<ShadowComponent> shadows = new List<ShadowComponent>();
		private uint renderEntry;

		public virtual int Layer
		{
			get { return 1502; }
		}

		public Vector3 Position
		{
			get { return Vector3.Zero; }
		}

		public float Angle
		{
			get { return 0f; }
		}

		public event EventHandler BeforeRender;

		public void Add(ShadowComponent shadow)
		{
			this.shadows.Add(shadow);
		}

		public void Remove(ShadowComponent shadow)
		{
			this.shadows.Remove(shadow);
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			this.renderEntry = RenderManager.RegisterRenderable(this);
		}

		protected override void OnUnload()
		{
			RenderManager.RemoveRenderable(this.renderEntry);
			base.OnUnload();
		}

		public void PreRender(ISceneCamera2D camera)
		{
		}

		public void Render(ISceneCamera2D camera)
		{
			var handler = this.BeforeRender;
			if (handler != null)
				handler(this, EventArgs.Empty);

			foreach (var shadow in this.shadows)
			{
				// A zero or negative opacity skips the draw entirely.
				if (shadow.Opacity <= 0)
					continue;
				var sprite = shadow.Sprite;
				// A 40x20 sprite at world scale 1.5 with a shadow scale of 0.5 is drawn 30x15.
				var size = new Vector2(sprite.SourceRectangle.Width, sprite.SourceRectangle.Height) * shadow.Transform.WorldScale * shadow.Scale;
				RenderManager.SpriteBatch.Draw(sprite.Texture, shadow.Transform.WorldPosition, sprite.SourceRectangle, size,
					shadow.Transform.WorldRotation, new Vector2(sprite.Origin.X, sprite.Origin.Y), Color.White * shadow.Opacity,
					0, Microsoft.Xna.Framework.Graphics.SpriteEffects.None, shadow.Transform.ApplyParallax);
			}
		}
	}
}
