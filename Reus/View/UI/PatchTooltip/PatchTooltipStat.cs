/*
 * Lays out one stat row: an icon on the left and a text block right after it. The icon texture is
 * looked up by ImageName when the control loads, so ImageName must be set before loading. The row
 * measures as the sum of both widths by the taller height. Each child is centred vertically within
 * the arranged height.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.PatchTooltip
{
    class PatchTooltipStat : UIControl
	{
		public string ImageName { get; set; }
		public string Text
		{
			get { return text.Text; }
			set { text.Text = value; }
		}

		Image image;
		TextBlock text;

		public PatchTooltipStat()
			: base()
		{
			Style = "PatchTooltip.Stat";
			// Created here rather than in OnLoad so the Text property can be read and set before
			// the control loads.
			text = new TextBlock();
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			var content = Environment.Services.GetService<ContentManager>();
			// The texture is resolved from the renderer by name at load time; changing ImageName
			// afterwards does not update the image.
			var texture = (Screen.Renderer.GetTexture(ImageName));

			image = new Image();
            image.Texture = texture;
			Children.Add(image);

			text.Style = "PatchTooltip.Stat.Text";
			Children.Add(text);
		}

		protected override Vector2 OnMeasure(Vector2 availableSize)
		{
			image.Measure(availableSize);
			text.Measure(availableSize);
			// For example, a 20x20 icon and 50x14 text measure as 70x20.
			return new Vector2(image.DesiredWidth + text.DesiredWidth, Math.Max(image.DesiredHeight, text.DesiredHeight));
		}

		protected override void OnArrange(Vector2 position, Vector2 size)
		{
			// Each child is offset by half the leftover height, e.g. 14-high text in a 20-high row
			// starts 3 pixels down.
			Arrange(image, position + new Vector2(0, (size.Y - image.DesiredHeight) * 0.5f), new Vector2(image.DesiredWidth, image.DesiredHeight));
			Arrange(text, position + new Vector2(image.DesiredWidth, (size.Y - text.DesiredHeight) * 0.5f), new Vector2(text.DesiredWidth, text.DesiredHeight));
		}
	}
}
