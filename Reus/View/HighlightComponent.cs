/*
 * Draws a band for each contour entry whose highlight colour is not fully transparent, on layer
 * 1501, unless Visible is off.
 */
using Microsoft.Xna.Framework;
using Reus.View.Components;
using Reus.View.Contours;

namespace Reus.View
{
	/// <summary>
	/// Tints each patch of the surface strip with its highlight colour (hover, selection, city).
	/// </summary>
	internal class HighlightComponent : SurfaceBandComponent
	{
		private readonly PatchHighlightManager highlights;

		public HighlightComponent(PatchHighlightManager highlights, PlanetContours contours)
		{
			this.highlights = highlights;
			this.Visible = true;
		}

		public bool Visible { get; set; }

		public override int Layer
		{
			get { return 1501; }
		}

		protected override void AddBands()
		{
			if (!this.Visible)
				return;
			// Entry i spans the fraction i/count to (i+1)/count of the strip, so with 100 entries
			// entry 3 covers 0.03 to 0.04. The highlight colours are read by the same index.
			int count = Contours.Contour.Length;
			for (int i = 0; i < count; i++)
			{
				Color color = this.highlights[i];
				if (color.A > 0)
					AddBand(i / (float)count, (i + 1) / (float)count, Contours.Underground.Humus, 0f, Contours.Contour, 0f, color);
			}
		}
	}
}
