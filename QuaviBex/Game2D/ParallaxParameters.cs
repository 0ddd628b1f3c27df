/*
 * Plain property holders: parallax strength and offset, and camera angle and zoom.
 */
namespace QuaviBex.Game2D
{
	public class ParallaxSettings
	{
		public float Strength { get; set; }
		public float Offset { get; set; }
	}

	public class ParallaxParameters
	{
		public float CameraAngle { get; set; }
		public float CameraZoom { get; set; }
	}
}
