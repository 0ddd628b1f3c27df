namespace Reus.View
{
	/// <summary>
	/// Render layers of the planet's large layers; lower layers are drawn first.
	/// </summary>
	public static class UnitViewLayer
	{
		public const int Sky = 0;
		public const int Ocean = 1600;
		public const int Ground = 3300;
	}
}
