using System;
using Microsoft.Xna.Framework;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI
{
	/// <summary>
	/// Panel like a group box that scales in and out its children.
	/// </summary>
	public class ScalePanel : UIControl
	{
		/// <summary>
		/// ScalePanel lays children out in unscaled units and applies the UI scale through each
		/// child's render scale.
		/// </summary>
		float lastScale = 0;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ScalePanel"/> class.
		/// </summary>
		public ScalePanel()
		{
			HorizontalAlignment = HorizontalAlignment.Stretch;
			VerticalAlignment = VerticalAlignment.Stretch;
		}

		/// <summary>
		/// Arranges the children.
		/// </summary>
		protected override void OnArrange(Vector2 position, Vector2 size)
		{
			// determine padding
			var padding = Padding * Screen.UIScale;

			// adjust available size by padding
			position += new Vector2(padding.X, padding.Y);
			// Padding is scaled by the UI scale; Z and W are the right and bottom sides.
			size -= new Vector2(padding.X + padding.Z, padding.Y + padding.W);

			// arrange children
			foreach (UIControl child in Children)
			{
				// The child is laid out at its unscaled size and placed so that its render scale,
				// about its transform origin, brings it back within this panel.
				var childSize = size / child.RenderScale;
				UIControl.Arrange(child, position - (childSize - size) * child.RenderTransformOrigin, childSize);
			}
		}

		/// <summary>
		/// Measures the desired size of this control content.
		/// </summary>
		protected override Vector2 OnMeasure(Vector2 availableSize)
		{
			// get real scale
			var scale = Screen.UIScale;

			// convert availabe size
			var desiredSize = (availableSize / Screen.UIScale);
		

			// measure children
			foreach (UIControl child in Children)
			{
				// measure child
				child.Measure(desiredSize);
			}

			// determine desired size
			
			{
				var padding = Padding * scale;
				var size = Vector2.Zero;
			

				// determine width
				if (Width > 0f && Width != float.PositiveInfinity)
				{
					size.X = Width;
				}
				else
				{
					foreach (UIControl child in Children)
					{
						var childX = float.IsPositiveInfinity(child.X) ? (0) : (child.X);
						size.X = Math.Max(size.X, childX + child.DesiredWidth * scale + padding.X + padding.Z);
					}
				}

				// determine height
				if (Height > 0f && Height != float.PositiveInfinity)
				{
					size.Y = Height;
				}
				else
				{
					foreach (UIControl child in Children)
					{
						// Infinite child positions count as zero so they cannot make the size
						// infinite.
						var childY = float.IsPositiveInfinity(child.Y) ? (0) : (child.Y);
						size.Y = Math.Max(size.Y, childY + child.DesiredHeight * scale + padding.Y + padding.W);
					}
				}


				// Alignment becomes the render origin, so a centred child scales about its middle;
				// stretched children keep scale 1 on that axis.
				foreach(UIControl child in Children)
				{
					Vector2 ChildAlignment = Vector2.Zero;
					Vector2 ChildScale = new Vector2(scale);
					switch (child.VerticalAlignment)
						{
							case VerticalAlignment.Top:
								ChildAlignment.Y = 0f;
								break;

							case VerticalAlignment.Center:
								ChildAlignment.Y = 0.5f;
								break;

							case VerticalAlignment.Bottom:
								ChildAlignment.Y = 1f;
								break;
							case VerticalAlignment.Stretch:
								ChildScale.Y = 1f;
								break;
							
						}

						switch (child.HorizontalAlignment)
						{
							case HorizontalAlignment.Left:
								ChildAlignment.X = 0f;
								break;

							case HorizontalAlignment.Center:
								ChildAlignment.X = 0.5f;
								break;

							case HorizontalAlignment.Right:
								ChildAlignment.X = 1f;
								break;
							case HorizontalAlignment.Stretch:
								ChildScale.X = 1f;
								break;
						}
						child.RenderScale = ChildScale;
						child.RenderTransformOrigin = ChildAlignment;
					}

				return size;
			}
		}
	}
}
