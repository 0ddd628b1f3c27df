using Microsoft.Xna.Framework.Content;
using QuaviBex.Graphics;

namespace Reus.View.Nature
{
	/// <summary>
	/// Icon data of a visual description read from content: a sprite of a texture atlas. A name
	/// missing from the atlas gives the atlas's PLACEHOLDER sprite.
	/// </summary>
	public class IconComponentFactory
	{
		[ContentSerializer]
		public string AtlasName { get; private set; }

		[ContentSerializer]
		public string SpriteName { get; private set; }

		public Icon CreateIcon(ContentManager contentManager)
		{
			var atlas = contentManager.Load<TextureAtlas>(this.AtlasName);
			TextureAtlasSprite sprite;
			if (!atlas.Sprites.TryGet(this.SpriteName, out sprite))
				sprite = atlas.Sprites["PLACEHOLDER"];
			return new Icon { Texture = sprite.Texture, SourceRectangle = sprite.SourceRectangle };
		}

		public QuaviBex.Game.GameComponent CreateIconComponent()
		{
			return new TextureAtlasIconComponent(this.AtlasName, this.SpriteName);
		}

		public void Initialize(IconComponent component)
		{
			component.Factory = this;
		}
	}
}
