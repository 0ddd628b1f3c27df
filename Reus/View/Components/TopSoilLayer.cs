/*
 * Soil band bounded by the top-soil and bedrock contours. It sits at depth -10, and its interior
 * color comes from the palette's Soil entry 1, which is set before the base class loads its
 * content.
 */
using Microsoft.Xna.Framework;
using Reus.View.Contours;
using Reus.View.Common;

namespace Reus.View.Components
{
	public class TopSoilLayer : ConnectingSoilLayer
	{
		public TopSoilLayer(PlanetContours contours)
			: base(contours.Underground.TopSoil, contours.Underground.BedRock, Color.Transparent, UnitViewLayer.Ground)
		{
			this.Depth = -10.0f;
		}

		protected override void LoadContent()
		{
			this.InteriorColor = GameColor.Get(ColorIndex.Soil, 1);
			
			base.LoadContent();
		}

		protected override void OnUnload()
		{
			base.OnUnload();
		}

		void SetInteriorColorFromPalette(object sender, System.EventArgs eventArgs)
		{
			this.InteriorColor = GameColor.Get(ColorIndex.Soil, 0);
		}
	}
}
