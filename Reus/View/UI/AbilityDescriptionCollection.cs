namespace Reus.View.UI
{
	using System.Collections.Generic;
	using System.Linq;

	using Microsoft.Xna.Framework.Content;

	using QuaviBex;

	using Reus.Settings.Model;

	public class AbilityDescriptionCollection
	{
		[ContentSerializer(ElementName = "Abilities", CollectionItemName = "Ability")]
		private CategorizableCollection<AbilityDescription> SerializableDescriptions
		{
			get
			{
				return new CategorizableCollection<AbilityDescription>(this.descriptions.Values);
			}

			set
			{
				// Keyed by ability, so an ability listed twice makes ToDictionary throw.
				this.descriptions = value.ToDictionary(v => v.Ability);
			}
		}

		private Dictionary<Ability, AbilityDescription> descriptions = new Dictionary<Ability, AbilityDescription>();

		/// <summary>
		/// Throws KeyNotFoundException for an ability the content file does not describe.
		/// </summary>
		public AbilityDescription this[Ability ability]
		{
			get { return descriptions[ability]; }
		}
	}
}
