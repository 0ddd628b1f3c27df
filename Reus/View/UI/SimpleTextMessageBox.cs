/*
 * Shows a message box with wrapped rich text, optionally topped by an image, above the button
 * panel inherited from MessageBox. OnLoad creates the text control and, when an image path is
 * given, loads that texture. Only DialogBoxImagePosition.Top is handled, and any other position
 * throws. OnMeasure and OnArrange replace the base layout and stack the parts from the bottom up:
 * buttons, then text, then image in the space left at the top.
 */
using Microsoft.Xna.Framework;
using Reus.Actions;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Reus.Localization;
using QuaviBex.Input;


namespace Reus.View.UI {
	public class SimpleTextMessageBox : MessageBox {
		private readonly string text;
		private readonly string image;
		private readonly DialogBoxImagePosition imagePosition;
		private RichTextBlock textControl = null;
		private ScaleImage imageControl = null;

		public SimpleTextMessageBox(string text, string image, DialogBoxImagePosition imagePosition) {
			this.text = text;
			this.image = image;
			this.imagePosition = imagePosition;
		}

		protected override void OnLoad() {
			base.OnLoad();
			textControl = new RichTextBlock(this.text);
			textControl.Style = "MessageBox.Text";
			textControl.WrapText = true;
			textControl.Margin = new Vector4(20, 10, 20, 5);
			
			// With a null image path, no image control is created and the image position is never
			// checked.
			if (image != null) {
				imageControl = new ScaleImage();
				imageControl.Style = "MessageBox.Image";
				// Loads the texture directly through the content manager service using the path
				// given to the constructor.
				imageControl.Texture = Environment.Services.GetService<Microsoft.Xna.Framework.Content.ContentManager>().Load<Microsoft.Xna.Framework.Graphics.Texture2D>(image);
				
				switch (imagePosition) {
					case DialogBoxImagePosition.Top:
						imageControl.VerticalAlignment = VerticalAlignment.Stretch;
						imageControl.HorizontalAlignment = HorizontalAlignment.Center;
						imageControl.Margin = new Vector4(0, 0, 0, 5);
						textControl.HorizontalAlignment = HorizontalAlignment.Center;
						textControl.MaxWidth = 450;
						this.MaxWidth = float.NaN;
						break;
					default:
						// Any position other than Top throws ArgumentOutOfRangeException while
						// loading, and only when an image is present.
						throw new System.ArgumentOutOfRangeException();
				}
				Children.Add(imageControl);
			}			
			Children.Add(this.textControl);
		}

		protected override Vector2 OnMeasure(Vector2 availableSize) {
			// An explicit Width or Height limits the space only when it is positive, finite and
			// smaller than what is offered. A NaN size fails the > 0 test and leaves the available
			// size unchanged.
			if (this.Width > 0 && !float.IsPositiveInfinity(this.Width) && this.Width < availableSize.X) {
				availableSize.X = this.Width;
			}
			if (this.Height > 0 && !float.IsPositiveInfinity(this.Height) && this.Height < availableSize.Y) {
				availableSize.Y = this.Height;
			}
			Vector4 padding = Padding;
			availableSize.X -= padding.X + padding.Z;
			availableSize.Y -= padding.Y + padding.W;
			
			// The button panel is measured first, then the text gets the height the buttons leave,
			// then the image gets what remains after both. For example, 500x400 available with
			// padding 10 on each side gives 480x380. With buttons 40 high the text gets 340, and
			// with text 100 high the image gets 240.
			buttonPanel.Measure(availableSize);
			textControl.Measure(new Vector2(availableSize.X, availableSize.Y - buttonPanel.DesiredHeight));
			if (imageControl != null) {
				this.imageControl.Measure(new Vector2(availableSize.X,
					availableSize.Y - this.textControl.DesiredHeight - this.buttonPanel.DesiredHeight));
			}

			Vector2 desiredSize = Vector2.Zero;
			// The desired width is the widest part, and the desired height is the sum of the parts
			// plus padding.
			desiredSize.X = System.Math.Max(buttonPanel.DesiredWidth, this.textControl.DesiredWidth);
			desiredSize.Y = buttonPanel.DesiredHeight + this.textControl.DesiredHeight;
			if (imageControl != null) {
				desiredSize.X = System.Math.Max(desiredSize.X, imageControl.DesiredWidth);
				desiredSize.Y += imageControl.DesiredHeight;
			}

			desiredSize.X += padding.X + padding.Z;
			desiredSize.Y += padding.Y + padding.W;
			return desiredSize;
		}

		protected override void OnArrange(Vector2 position, Vector2 size) {
			Vector4 padding = Padding;
			position += new Vector2(padding.X, padding.Y);
			size -= new Vector2(padding.X + padding.Z, padding.Y + padding.W);
			// Positions follow the bottom-up order. With 380 inner height, buttons 40 and text
			// 100, the buttons start at y 340, the text at 240, and the image fills from the top
			// with height 240.
			Arrange(buttonPanel, new Vector2(position.X, position.Y + size.Y - buttonPanel.DesiredHeight),
				new Vector2(size.X, buttonPanel.DesiredHeight));
			Arrange(textControl, new Vector2(position.X, position.Y + size.Y - buttonPanel.DesiredHeight - textControl.DesiredHeight),
				new Vector2(size.X, textControl.DesiredHeight));
			if (imageControl != null) {
				Arrange(this.imageControl,
					position,
					new Vector2(size.X, size.Y - this.buttonPanel.DesiredHeight - this.textControl.DesiredHeight));
			}
		}
	}
}
