namespace Reus.View.UI
{
	/// <summary>
	/// An ability's description from the given level up; Description is a localization key.
	/// </summary>
	public class AbilityLevelDescription
	{
		public int Level { get; set; }

		public string Description { get; set; }
	}
}
