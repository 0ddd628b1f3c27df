namespace Reus.Settings.View
{
	/// <summary>
	/// How an underground contour is smoothed (a gaussian kernel over neighbouring patches) and
	/// how far it keeps from the layers around it.
	/// </summary>
	public class ContourLayerSettings
	{
		public float StandardDeviation { get; set; }
		public float KernelWidth { get; set; }
		public float MinDistance { get; set; }
		public float SeaDistance { get; set; }
		public float SurfaceDistance { get; set; }
	}
}
