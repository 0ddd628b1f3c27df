/*
 * Lays children out in one row or column: OnMeasure sums child sizes along the stacking direction
 * and takes the largest across it, then OnArrange places children one after another from the
 * padded top-left corner. Padding works as left (X), top (Y), right (Z) and bottom (W). Changing
 * Orientation invalidates measure so both passes run again.
 */
namespace QuaviBex.UI.Controls
{
	using System;
	using Microsoft.Xna.Framework;
	using QuaviBex.Game;

	public class StackPanel : Panel
	{
		public static readonly GamePropertyMetadata<Orientation> OrientationPropertyMeta =
			GamePropertyDatabase.CreateProperty("Orientation", "Appearance", default(string), Orientation.Vertical);

		public Orientation Orientation
		{
			get { return GetValue(OrientationPropertyMeta); }
			set { SetValue(OrientationPropertyMeta, value); }
		}

		public StackPanel()
		{
			Style = "StackPanel";
			Properties.Get(OrientationPropertyMeta).Changed += (s, e) => InvalidateMeasure();
		}

		protected override void OnArrange(Vector2 position, Vector2 size)
		{
			float offsetX = position.X + Padding.X;
			float offsetY = position.Y + Padding.Y;
			// maxWidth and maxHeight are the absolute right and bottom edges of the padded area,
			// not sizes, so the space left is always the edge minus the current offset.
			float maxWidth = offsetX + size.X - (Padding.X + Padding.Z);
			float maxHeight = offsetY + size.Y - (Padding.Y + Padding.W);

			if (Orientation == Orientation.Horizontal)
			{
				foreach (UIControl child in Children)
				{
					// Clamped at zero so children past the right edge get zero width instead of a
					// negative one.
					float remainingSpaceX = Math.Max(0, maxWidth - offsetX);
					float arrangeWidth = Math.Min(remainingSpaceX, child.DesiredWidth);
					float arrangeHeight = maxHeight - offsetY;
					UIControl.Arrange(child, new Vector2(offsetX, offsetY), new Vector2(arrangeWidth, arrangeHeight));

					offsetX += arrangeWidth;
				}
			}
			else
			{
				foreach (UIControl child in Children)
				{
					float arrangeWidth = maxWidth - offsetX;
					// Vertical children get their full desired height even if that runs past the
					// bottom edge.
					float arrangeHeight = child.DesiredHeight;
					UIControl.Arrange(child, new Vector2(offsetX, offsetY), new Vector2(arrangeWidth, arrangeHeight));

					offsetY += arrangeHeight;
				}
			}
		}

		protected override Vector2 OnMeasure(Vector2 availableSize)
		{
			float desiredWidth = Width;
			float desiredHeight = Height;

			// A zero, negative or infinite Width or Height counts as unspecified, and that
			// dimension then comes from the children.
			bool isWidthSpecified = desiredWidth > 0 && desiredWidth != float.PositiveInfinity;
			bool isHeightSpecified = desiredHeight > 0 && desiredHeight != float.PositiveInfinity;

			if (isWidthSpecified && desiredWidth < availableSize.X) availableSize.X = desiredWidth;
			if (isHeightSpecified && desiredHeight < availableSize.Y) availableSize.Y = desiredHeight;
			availableSize.X -= Padding.X + Padding.Z;
			availableSize.Y -= Padding.Y + Padding.W;

			// With both dimensions fixed, the explicit size is returned at once and children are
			// not measured on this path.
			if (isWidthSpecified && isHeightSpecified)
			{
				return new Vector2(desiredWidth, desiredHeight);
			}

			var resultSize = new Vector2(desiredWidth, desiredHeight);
			float totalWidth = 0;
			float totalHeight = 0;
			float maxWidth = 0;
			float maxHeight = 0;

			foreach (UIControl child in Children)
			{
				var childAvailableSize = availableSize;
				if (Orientation == Orientation.Horizontal)
				{
					// Each child is offered only the space left after the earlier children along
					// the stacking direction.
					childAvailableSize.X -= totalWidth;
				}
				else
				{
					childAvailableSize.Y -= totalHeight;
				}

				child.Measure(childAvailableSize);
				float width = child.DesiredWidth;
				float height = child.DesiredHeight;
				maxWidth = Math.Max(maxWidth, width);
				maxHeight = Math.Max(maxHeight, height);

				totalWidth += width;
				totalHeight += height;
			}

			// Example, vertical, padding 5 on every side, children 50x20 and 80x30: width = 80 +
			// 10 = 90, height = 20 + 30 + 10 = 60.
			if (!isWidthSpecified)
			{
				if (Orientation == Orientation.Horizontal)
				{
					resultSize.X = totalWidth + Padding.X + Padding.Z;
				}
				else
				{
					resultSize.X = maxWidth + Padding.X + Padding.Z;
				}
			}

			if (!isHeightSpecified)
			{
				if (Orientation == Orientation.Horizontal)
				{
					resultSize.Y = maxHeight + Padding.Y + Padding.W;
				}
				else
				{
					resultSize.Y = totalHeight + Padding.Y + Padding.W;
				}
			}

			return resultSize;
		}

	}
}
