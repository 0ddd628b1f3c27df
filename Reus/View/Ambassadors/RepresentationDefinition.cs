using Microsoft.Xna.Framework.Content;
using QuaviBex;

namespace Reus.View.Ambassadors
{
	/// <summary>
	/// How an ambassador visual is shown: its icon in the ambassador icon atlas and its localized name.
	/// </summary>
	public class RepresentationDefinition : INamedObject
	{
		[ContentSerializer]
		public string Name { get; private set; }

		[ContentSerializer]
		public string Icon { get; private set; }

		/// <summary>
		/// Localization key of the name, and the name shown when the key is missing.
		/// </summary>
		[ContentSerializer]
		public string Display { get; private set; }

		[ContentSerializer]
		public string DisplayName { get; private set; }
	}
}
