using QuaviBex;
using Reus.Model;

namespace Reus.View.Common.Palettes
{
	/// <summary>
	/// The gradients a ground layer is coloured with and which one each patch uses. A gradient runs
	/// over GradientHeight world units from GetGradientOffset outwards.
	/// </summary>
	public interface IPatchPalette
	{
		ColorGradient[] Gradients { get; }

		GradientIndex GetGradientIndex(Patch patch);

		/// <summary>
		/// The patch properties whose change can change a patch's gradient.
		/// </summary>
		PatchProperties[] ColorChangingProperties { get; }

		float GetGradientOffset(Planet planet);

		float GradientHeight { get; }
	}
}
