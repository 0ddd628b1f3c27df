namespace Reus.Settings.View
{
	/// <summary>
	/// Settings/View/Contour. Setting it on PlanetContours marks the contour for a rebuild.
	/// </summary>
	public class PlanetContourSettings
	{
	}
}
