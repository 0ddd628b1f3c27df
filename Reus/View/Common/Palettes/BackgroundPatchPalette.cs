namespace Reus.View.Common.Palettes
{
	/// <summary>
	/// The far background strip, darkest.
	/// </summary>
	public class BackgroundPatchPalette : PatchTypePalette
	{
		public BackgroundPatchPalette()
			: base(0.5f)
		{
		}
	}
}
