using System;

namespace Reus.View.Nature {
	using Microsoft.Xna.Framework.Content;
	using QuaviBex;
	using QuaviBex.Game;
	using QuaviBex.Graphics;
	using System;

	/// <summary>
	/// Component that provides an icon from a sprite in a texture atlas. OnLoad loads the atlas by
	/// name through the owner's ContentManager and looks up the sprite by path. If the path is not
	/// in the atlas, the sprite named "PLACEHOLDER" is used instead. GenerateIcon reads the sprite
	/// set by OnLoad, so it must only be called after loading.
	/// </summary>
	internal class TextureAtlasIconComponent : GameComponent, IIconFactory {
		private string atlasName;
		private string imagePath;
		private TextureAtlas atlas;
		private TextureAtlasSprite sprite;

		public TextureAtlasIconComponent(string atlasName, string imagePath) {
			this.atlasName = atlasName;
			this.imagePath = imagePath;
		}

		protected override void OnLoad() {
			base.OnLoad();
			var content = this.Owner.Environment.Services.GetService<ContentManager>();
			this.atlas = content.Load<TextureAtlas>(this.atlasName);

			if (!this.atlas.Sprites.TryGet(this.imagePath, out this.sprite))
				sprite = this.atlas.Sprites["PLACEHOLDER"];
		}

		public Icon GenerateIcon() {
			return new Icon() {
				SourceRectangle = sprite.SourceRectangle,
				Texture = sprite.Texture
			};
		}
	}
}
