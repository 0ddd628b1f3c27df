namespace Reus.View
{
	/// <summary>
	/// Render layer of the people, animals and their effects on the surface.
	/// </summary>
	public static class RenderLayers
	{
		public const int Units = 2500;
	}
}
