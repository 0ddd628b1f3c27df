/*
 * Builds a card announcing a new player level: the constructor only records the level plus a fixed
 * style, margin and height, and OnLoad later pulls the matching portrait from the achievement icon
 * atlas and adds title, description and icon children.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Graphics;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
	class LevelUpControl : UIControl
	{
		private int level;

		public LevelUpControl(int level)
		{
			this.level = level;

			Style = "LevelUp";

			Margin = new Vector4(5f, 5f, 9f, 0f);
			Height = 137f;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			var contentManager = Environment.Services.GetService<Microsoft.Xna.Framework.Content.ContentManager>();
			var textureAtlas = contentManager.Load<TextureAtlas>("Textures/Icons/Achievements/Icons");
			// The sprite key embeds the level number, so level 3 selects the atlas entry ending in
			// Level3.
			var sprite = textureAtlas.Sprites[string.Format("Achievement_portraits_64x64/Level{0}", level)];

			var nameText = new RichTextBlock("Level up!");
			nameText.Style = "AchievementName";
			Children.Add(nameText);

			var descriptionText = new RichTextBlock(string.Format("You have advanced to level {0}, unlocking even more projects!", level));
			descriptionText.Style = "AchievementDescription";
			Children.Add(descriptionText);

			var icon = new ScaleImage { Style = "AchievementIcon", Texture = sprite.Texture, SourceRectangle = sprite.SourceRectangle };
			Children.Add(icon);
		}
	}
}
