/*
 * Collects additive surface masks and draws them as one renderable at a fixed layer. Masks join
 * and leave through Add and Remove. On render, the sprite batch is switched to the layer's effect
 * with additive blending, and every mask is drawn at its transform's world position, rotation and
 * scale. The batch is then submitted, and the previous effect and blend state are restored.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Components
{
	/// <summary>
	/// Draws the masks added to it in one layer, blended additively.
	/// </summary>
	public class AdditiveMaskLayer : GameComponent2D, IRenderable2D
	{
		private readonly List<AdditiveSurfaceMask> masks = new List<AdditiveSurfaceMask>();
		private readonly Effect effect;
		private readonly int layer;
		private uint renderEntry;

		public AdditiveMaskLayer(Effect effect, int layer)
		{
			this.effect = effect;
			this.layer = layer;
		}

		public int Layer
		{
			get { return this.layer; }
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

		public void Add(AdditiveSurfaceMask mask)
		{
			this.masks.Add(mask);
		}

		public void Remove(AdditiveSurfaceMask mask)
		{
			this.masks.Remove(mask);
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			// The layer is drawn only while it is loaded; the entry is kept so that unload can
			// unregister it.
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

			var batch = RenderManager.SpriteBatch;
			var previousEffect = batch.EffectOverride;
			var previousBlend = batch.BlendState;
			batch.EffectOverride = this.effect;
			// Additive blending brightens what lies behind the mask instead of covering it.
			batch.BlendState = BlendState.Additive;
			foreach (var mask in this.masks)
			{
				var sprite = mask.Sprite;
				var transform = mask.Transform;
				// The size is the source rectangle in pixels times the world scale, so a 64x32
				// sprite at scale 0.5 is drawn 32x16.
				batch.Draw(sprite.Texture, transform.WorldPosition, sprite.SourceRectangle,
					new Vector2(sprite.SourceRectangle.Width, sprite.SourceRectangle.Height) * transform.WorldScale,
					transform.WorldRotation, sprite.Origin, mask.TintColor, 0, SpriteEffects.None, transform.ApplyParallax);
			}
			// Submitting before restoring makes sure the masks are drawn with this layer's effect
			// and blend rather than the previous ones.
			batch.Submit();
			batch.EffectOverride = previousEffect;
			batch.BlendState = previousBlend;
		}
	}
}
