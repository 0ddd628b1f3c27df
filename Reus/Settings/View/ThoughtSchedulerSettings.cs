namespace Reus.Settings.View
{
	/// <summary>
	/// Settings/View/Thoughts: seconds between two thoughts of a city, and how much that varies.
	/// </summary>
	public class ThoughtSchedulerSettings
	{
		public float SpawnTime { get; set; }
		public float SpawnTimeVariation { get; set; }
	}
}
