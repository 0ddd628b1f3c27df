namespace Reus.View.Common
{
	/// <summary>
	/// The colours each patch type has: its ground seen from above, its side and its dust.
	/// </summary>
	public enum TerrainColorIndex
	{
		Top,
		Side,
		Dust
	}
}
