/*
 * A mask sprite that belongs to the backdrop or background mask layer while it is loaded. On load
 * it looks up its sprite in the backdrop mask atlas, falling back to the atlas placeholder when
 * the name is missing. It then finds the owner's transform and adds itself to the layer chosen by
 * the background flag; unload removes it. The layer reads Sprite, Transform and TintColor each
 * time it draws.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Reus.Model;
using Reus.View.Common;

namespace Reus.View.Components
{
	/// <summary>
	/// A mask sprite of Textures/Environment/BackdropMasks on the backdrop or background strip,
	/// tinted with the ground colour of its patch and drawn by the service's mask layer.
	/// </summary>
	public class AdditiveSurfaceMask : GameComponent2D
	{
		private readonly string spriteName;
		private readonly bool background;
		private readonly Patch patch;
		private AdditiveMaskLayer layer;

		public AdditiveSurfaceMask(string spriteName, bool background, Patch patch)
		{
			this.spriteName = spriteName;
			this.background = background;
			this.patch = patch;
		}

		public TextureAtlasSprite Sprite { get; private set; }

		public ITransformProvider Transform { get; private set; }

		public Color TintColor
		{
			// The colour is looked up on every read, so a change to the patch's ground colour
			// appears on the next frame.
			get { return GameColor.Get(this.patch, TerrainColorIndex.Top); }
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			var atlas = Content.Load<TextureAtlas>("Textures/Environment/BackdropMasks");
			TextureAtlasSprite sprite;
			this.Sprite = atlas.Sprites.TryGet(this.spriteName, out sprite) ? sprite : atlas.Sprites[TextureAtlasSpriteComponent.DefaultPlaceholderName];
			this.Transform = Owner.Components.FindComponent<ITransformProvider>();
			var service = Owner.Environment.Services.GetService<IAdditiveMaskService>();
			// The layer is stored so that unload removes the mask from the same layer it joined.
			this.layer = this.background ? service.BackgroundMasks : service.BackdropMasks;
			this.layer.Add(this);
		}

		protected override void OnUnload()
		{
			this.layer.Remove(this);
			base.OnUnload();
		}
	}
}
