namespace Reus.View.Common.Palettes
{
	/// <summary>
	/// The main surface.
	/// </summary>
	public class SurfacePatchPalette : PatchTypePalette
	{
		public SurfacePatchPalette()
			: base(1f)
		{
		}
	}
}
