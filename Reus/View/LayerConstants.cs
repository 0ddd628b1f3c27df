namespace Reus.View
{
	/// <summary>
	/// Render layer of a city's buildings, just behind its people.
	/// </summary>
	public static class LayerConstants
	{
		public const int ProductionBuilding = 2400;
	}
}
