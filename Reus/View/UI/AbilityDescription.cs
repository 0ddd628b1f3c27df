using Microsoft.Xna.Framework.Content;
using Reus.Settings.Model;

namespace Reus.View.UI
{
	/// <summary>
	/// Reads an ability's name, icon and per-level descriptions from a content file; Name and the
	/// descriptions are localization keys.
	/// </summary>
	public class AbilityDescription
	{
		public Ability Ability { get; set; }

		public string Name { get; set; }

		/// <summary>
		/// Optional; a missing icon shows the atlas placeholder.
		/// </summary>
		[ContentSerializer(Optional = true)]
		public string Icon { get; set; }

		[ContentSerializer(Optional = true, CollectionItemName = "Description")]
		public AbilityLevelDescriptionCollection Descriptions { get; set; }
	}
}
