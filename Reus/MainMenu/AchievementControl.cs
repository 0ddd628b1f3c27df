using Microsoft.Xna.Framework;
using Reus.Localization;
using Reus.Unlock;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Graphics;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
	/// <summary>
	/// Card for one achievement: its icon, name and description, and a mark that shows once it is
	/// unlocked.
	/// </summary>
	class AchievementControl : UIControl
	{
		private UIControl unlockedMark;

		public AchievementControl(IUnlockable unlockable)
		{
			Unlockable = unlockable;

			Style = "Achievement";

			Margin = new Vector4(5f, 5f, 9f, 0f);
			Height = 60f;
		}

		public IUnlockable Unlockable { get; private set; }

		protected override void OnLoad()
		{
			base.OnLoad();

			var contentManager = Environment.Services.GetService<Microsoft.Xna.Framework.Content.ContentManager>();
			var textureAtlas = contentManager.Load<TextureAtlas>("Textures/Icons/Achievements/Icons");
			var description = Unlockable.Description;

			// As in the unlock menu: the "unknown" sprite stands in for a missing description or icon.
			TextureAtlasSprite sprite;
			if (description == null || string.IsNullOrWhiteSpace(description.Icon) || !textureAtlas.Sprites.TryGet(description.Icon, out sprite))
			{
				sprite = textureAtlas.Sprites["unknown"];
			}

			var nameText = new RichTextBlock(description == null ? Unlockable.Name : description.DisplayName == null ? description.Name : L.Get(LHelper.Parse(description.DisplayName)));
			nameText.Style = "AchievementName";
			Children.Add(nameText);

			var descriptionText = new RichTextBlock(description == null ? string.Empty : L.Get(LHelper.Parse(description.Description)));
			descriptionText.Style = "AchievementDescription";
			Children.Add(descriptionText);

			Children.Add(new ScaleImage { Style = "AchievementIcon", Texture = sprite.Texture, SourceRectangle = sprite.SourceRectangle });

			// Hidden while locked; AnimateUnlockIcon brings it in when the achievement is earned.
			unlockedMark = new UIControl { Style = "AchievementUnlocked", RenderTransformOrigin = new Vector2(.5f, .5f), Opacity = Unlockable.IsUnlocked ? 1f : 0f };
			Children.Add(unlockedMark);
		}

		/// <summary>
		/// Stamps the unlocked mark in over the given seconds. unlockedIndex counts the marks stamped
		/// in a row; successive marks tilt to alternate sides.
		/// </summary>
		public void AnimateUnlockIcon(IAnimationService animationService, float duration, ref int unlockedIndex)
		{
			unlockedMark.RenderRotation = unlockedIndex++ % 2 == 0 ? -0.1f : 0.1f;
			animationService.StartAnimation(new SingleFromToAnimation(0f, 1f, duration), unlockedMark.Properties.Get(OpacityPropertyMeta));
			animationService.StartAnimation(new Vector2FromToAnimation(new Vector2(2f), Vector2.One, duration, new QuadraticEase(EasingMode.EaseIn)), unlockedMark.Properties.Get(RenderScalePropertyMeta));
		}
	}
}
