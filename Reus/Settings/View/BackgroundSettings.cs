namespace Reus.Settings.View
{
	/// <summary>
	/// Shape of the background rings around the planet and how they follow the camera, from
	/// Settings/View/Background. The rings are the gameplay contour pushed out by a sum of two
	/// sines over the patch index.
	/// </summary>
	public class BackgroundSettings
	{
		public float BoostFactor { get; set; }
		public float LargeSinFrequency { get; set; }
		public float SmallSinFrequency { get; set; }
		public float SmallAmplitude { get; set; }
		public float VerticalDisplacement { get; set; }

		public float ContentBoostFactor { get; set; }
		public float ContentLargeSinFrequency { get; set; }
		public float ContentSmallSinFrequency { get; set; }
		public float ContentSmallAmplitude { get; set; }
		public float ContentVerticalDisplacement { get; set; }

		/// <summary>
		/// Whether the backdrop (content) layer and the far background fade in and grow with the zoom level.
		/// </summary>
		public bool ContentLayerOpacity { get; set; }
		public bool ContentLayerScale { get; set; }
		public bool BackgroundOpacity { get; set; }
		public bool BackgroundScale { get; set; }
	}
}
