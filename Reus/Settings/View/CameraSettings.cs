using QuaviBex.Game2D;

namespace Reus.Settings.View
{
	/// <summary>
	/// The camera's zoom range and speeds, from Settings/View/Camera.
	/// </summary>
	public class CameraSettings
	{
		/// <summary>
		/// Camera zoom at zoom level 0 (the whole planet) and at zoom level 1 (closest).
		/// </summary>
		public float MinZoom { get; set; }
		public float MaxZoom { get; set; }

		/// <summary>
		/// The zoom level from which the camera follows the planet surface.
		/// </summary>
		public float PlanetLevel { get; set; }

		/// <summary>
		/// Zoom level change per mouse wheel tick.
		/// </summary>
		public float ScrollSpeed { get; set; }

		public ParallaxSettings ParallaxSettings { get; set; }
	}
}
