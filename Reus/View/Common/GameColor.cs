/*
 * Holds the planet view's colour table: terrain colours by patch type and role, soil shades, and
 * fixed magic and ocean colours. The Get overloads index the tables directly by enum value, so
 * enum order must match table order.
 */
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings.Model;

namespace Reus.View.Common
{
	/// <summary>
	/// The colour table of the planet view.
	/// </summary>
	public static class GameColor
	{
		/// <summary>
		/// Per patch type (in PatchType order): top, side and dust colour.
		/// </summary>
		private static readonly Color[,] terrain =
		{
			{ new Color(150, 140, 120), new Color(110, 100, 85), new Color(170, 160, 140) },
			{ new Color(70, 130, 60), new Color(55, 95, 45), new Color(120, 150, 90) },
			{ new Color(140, 180, 70), new Color(105, 135, 55), new Color(180, 190, 120) },
			{ new Color(90, 110, 70), new Color(65, 80, 55), new Color(120, 130, 95) },
			{ new Color(225, 195, 120), new Color(190, 155, 90), new Color(235, 210, 150) },
			{ new Color(40, 110, 170), new Color(30, 80, 130), new Color(120, 170, 200) },
			{ new Color(130, 125, 130), new Color(95, 90, 95), new Color(165, 160, 160) },
		};

		/// <summary>
		/// Soil shades from the top layer downwards: humus, top soil, bed rock.
		/// </summary>
		private static readonly Color[] soil = { new Color(95, 70, 50), new Color(75, 55, 40), new Color(55, 45, 40) };

		/// <summary>
		/// Fixed colours that the Get overloads do not cover.
		/// </summary>
		public static class Magic
		{
			public static readonly Color Green = new Color(110, 255, 120);
			public static readonly Color Purple = new Color(190, 90, 255);
		}

		public static class Ocean
		{
			public static readonly Color OceanTop = new Color(60, 150, 210, 200);
			public static readonly Color OceanSide = new Color(25, 85, 150, 230);
		}

		public static Color Get(PatchType type, TerrainColorIndex index)
		{
			// The row is the PatchType value and the column is the TerrainColorIndex value; a
			// value past the 7 rows or 3 columns throws.
			return terrain[(int)type, (int)index];
		}

		public static Color Get(Patch patch, TerrainColorIndex index)
		{
			return Get(patch.Type, index);
		}

		public static Color Get(ColorIndex index, int shade)
		{
			// Soil shades run from 0 to 2; the shade argument is ignored for any other index.
			if (index == ColorIndex.Soil)
				return soil[shade];
			return Get(index);
		}

		public static Color Get(ColorIndex index)
		{
			// Any index other than Soil, OnHudDefault included, gives white.
			return index == ColorIndex.Soil ? soil[0] : Color.White;
		}
	}
}
