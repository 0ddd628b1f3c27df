namespace Reus.View.Common.Palettes
{
	/// <summary>
	/// The backdrop strip behind the surface, a little darker.
	/// </summary>
	public class BackDropPatchPalette : PatchTypePalette
	{
		public BackDropPatchPalette()
			: base(0.75f)
		{
		}
	}
}
