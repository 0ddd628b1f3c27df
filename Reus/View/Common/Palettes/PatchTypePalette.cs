using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex;
using Reus.Model;
using Reus.Settings.Model;

namespace Reus.View.Common.Palettes
{
	/// <summary>
	/// One gradient per patch type, from the type's side colour at the humus line to its top colour
	/// at the surface, darkened by Brightness for layers further back.
	/// </summary>
	public abstract class PatchTypePalette : IPatchPalette
	{
		private readonly ColorGradient[] gradients;

		protected PatchTypePalette(float brightness)
		{
			this.gradients = Enumerable.Range(0, (int)PatchType.NumPatchTypes)
				.Select(t => new ColorGradient(
					Color.Lerp(Color.Black, GameColor.Get((PatchType)t, TerrainColorIndex.Side), brightness),
					Color.Lerp(Color.Black, GameColor.Get((PatchType)t, TerrainColorIndex.Top), brightness)))
				.ToArray();
		}

		public ColorGradient[] Gradients
		{
			get { return this.gradients; }
		}

		public GradientIndex GetGradientIndex(Patch patch)
		{
			return new GradientIndex((int)patch.Type);
		}

		public PatchProperties[] ColorChangingProperties
		{
			get { return new[] { PatchProperties.Type }; }
		}

		public float GetGradientOffset(Planet planet)
		{
			return planet.HumusAtSeaHeight;
		}

		public float GradientHeight
		{
			get { return StripHeight; }
		}

		/// <summary>
		/// The height of the strip between the humus line and sea level.
		/// </summary>
		private const float StripHeight = 40f;
	}
}
