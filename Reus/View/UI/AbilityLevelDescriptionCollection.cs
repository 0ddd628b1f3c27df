using System.Collections.Generic;
using System.Linq;
using Reus.Localization;

namespace Reus.View.UI
{
	public class AbilityLevelDescriptionCollection : List<AbilityLevelDescription>
	{
		/// <summary>
		/// The localized text of the entry with the highest level up to the ability's level, or of
		/// the lowest entry when the ability is below all of them; null when there are none.
		/// </summary>
		public string GetDescriptionFor(Reus.Model.Giants.GiantAbility ability)
		{
			var ordered = this.OrderBy(d => d.Level).ToArray();
			var entry = ordered.LastOrDefault(d => d.Level <= ability.Level) ?? ordered.FirstOrDefault();
			return entry == null ? null : L.Get(LHelper.Parse(entry.Description));
		}
	}
}
