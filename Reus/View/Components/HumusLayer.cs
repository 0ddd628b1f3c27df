/*
 * Draws the humus soil band as a connecting layer between the humus and top soil contours, on
 * layer 3100. Its fill color is set from soil shade 0 at load.
 */
using System;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.View.Contours;
using Reus.View;
using Reus.View.Common;
using QuaviBex.Game;


namespace Reus.View.Components
{
    public class HumusLayer : ConnectingSoilLayer
    {
        public HumusLayer(PlanetContours contours)
            : base(contours.Underground.Humus, contours.Underground.TopSoil, Color.Transparent, 3100)
        {
			Depth = -10f;
        }

        protected override void LoadContent()
        {
			// The color is set before base.LoadContent because the base class builds its gradient
			// from InteriorColor there.
			InteriorColor = GameColor.Get(Reus.View.Common.ColorIndex.Soil, 0);
            base.LoadContent();
        }

        protected override void OnUnload()
        {
            base.OnUnload();
        }

        private void SetInteriorColorFromPalette(object sender, EventArgs eventArgs)
        {
			InteriorColor = GameColor.Get(Reus.View.Common.ColorIndex.Soil, 1);
        }
    }
}
