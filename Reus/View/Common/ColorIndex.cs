namespace Reus.View.Common
{
	/// <summary>
	/// Colour families of GameColor that are not tied to a patch type.
	/// </summary>
	public enum ColorIndex
	{
		Soil,
		OnHudDefault
	}
}
