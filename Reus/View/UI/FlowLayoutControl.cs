/*
 * Lays children out left to right and wraps them into rows separated by RowSpacing. A row closes
 * when it already holds MaxPerRow children, or when the next child would go past a finite MaxWidth
 * or the available width. OnMeasure computes the total size with these rules, and OnArrange
 * repeats them to place each child at its desired size, so the two loops must stay identical.
 * Changes to MaxPerRow or to the child list invalidate the measure.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI;

public class FlowLayoutControl : UIControl
{
	public static readonly GamePropertyMetadata<int> MaxPerRowPropertyMeta =
		GamePropertyDatabase.CreateProperty("MaxPerRow", "Layout", default(string), 4);

	public static readonly GamePropertyMetadata<float> RowSpacingPropertyMeta =
		GamePropertyDatabase.CreateProperty("RowSpacing", "Layout", default(string), 5f);

	public int MaxPerRow { get => GetValue(MaxPerRowPropertyMeta); set => SetValue(MaxPerRowPropertyMeta, value); }
	public float RowSpacing { get => GetValue(RowSpacingPropertyMeta); set => SetValue(RowSpacingPropertyMeta, value); }

	public FlowLayoutControl()
	{
		Properties.Get(MaxPerRowPropertyMeta).Changed += (s, e) => InvalidateMeasure();
		Children.CollectionChanged += (s, e) => InvalidateMeasure();
	}

	/// <summary>
	/// Example with MaxPerRow 4, five 50x20 children, ample width and RowSpacing 5: the fifth child
	/// wraps, the rows sit at y 0 and 25, and the desired size is 200x45 before padding.
	/// </summary>
	protected override Vector2 OnMeasure(Vector2 availableSize)
	{
		availableSize.X -= Padding.X + Padding.Z;
		availableSize.Y -= Padding.Y + Padding.W;
		var maxWidth = 0f;
		var rowHeight = 0f;
		var currentWidth = 0f;
		var y = 0f;
		int currentPerRow = 0;

		foreach (UIControl ctrl in Children)
		{
			ctrl.Measure(availableSize);
			// Hidden children and children with a zero desired dimension take no slot and never
			// count toward MaxPerRow.
			if (ctrl.IsVisible && ctrl.DesiredWidth != 0 && ctrl.DesiredHeight != 0)
			{
				var desiredWidth = ctrl.DesiredWidth;
				var desiredHeight = ctrl.DesiredHeight;
				// The post-increment compares the count from before this child, so with MaxPerRow
				// 4 the fifth child wraps. The MaxWidth check is skipped when MaxWidth is zero or
				// infinite.
				if (currentPerRow++ >= this.MaxPerRow
					|| MaxWidth > 0 && MaxWidth < float.PositiveInfinity && currentWidth + desiredWidth > MaxWidth
					|| currentWidth + desiredWidth > availableSize.X) 
				{
					currentPerRow = 1;
					y += rowHeight + RowSpacing;
					rowHeight = 0f;
					maxWidth = Math.Max(maxWidth, currentWidth);
					currentWidth = 0;
				}

				currentWidth += desiredWidth;
				rowHeight = Math.Max(rowHeight, desiredHeight);
			}
		}
		y += rowHeight;
		maxWidth = Math.Max(maxWidth, currentWidth);
		var desiredSize = new Vector2(maxWidth, y);
		desiredSize.X += Padding.X + Padding.Z;
		desiredSize.Y += Padding.Y + Padding.W;
		return desiredSize;
	}

	protected override void OnArrange(Vector2 position, Vector2 size)
	{
		position += new Vector2(Padding.X, Padding.Y);

		size.X -= Padding.X + Padding.Z;
		size.Y -= Padding.Y + Padding.W;

		var maxWidth = 0f;
		var rowHeight = 0f;
		var currentWidth = 0f;
		var y = 0f;
		int currentPerRow = 0;
		// Children are not measured here; their desired sizes from the last OnMeasure are used.
		foreach (var ctrl in Children.Cast<UIControl>())
		{
			if (ctrl.IsVisible && ctrl.DesiredWidth != 0 && ctrl.DesiredHeight != 0)
			{
				var desiredWidth = ctrl.DesiredWidth;
				var desiredHeight = ctrl.DesiredHeight;
				if (currentPerRow++ >= this.MaxPerRow 
					|| MaxWidth > 0 && MaxWidth < float.PositiveInfinity && currentWidth + desiredWidth > MaxWidth
					|| currentWidth + desiredWidth > size.X) 
				{
					currentPerRow = 1;
					y += rowHeight + RowSpacing;
					rowHeight = 0;
					maxWidth = Math.Max(maxWidth, currentWidth);
					currentWidth = 0;
				}

				Arrange(ctrl, new Vector2(position.X + currentWidth, position.Y + y), new Vector2(ctrl.DesiredWidth, ctrl.DesiredHeight));

				currentWidth += desiredWidth;
				rowHeight = Math.Max(rowHeight, desiredHeight);
			}                       
		}
	}
}
