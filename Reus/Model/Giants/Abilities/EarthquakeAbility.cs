/*
 * Defines Earthquake as a range ability. Each use creates an EarthquakeState for the target patch,
 * and GetRange reports the patches within the first wave's radius. Effectiveness is always
 * Effective, and level changes need no work here because the state reads the giant's level when it
 * strikes.
 */
using Reus.Model.Civilizations;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

using System.Collections.Generic;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.Earthquake, "Earthquake")]
	internal class EarthquakeAbility : ActiveAbility, IActiveRangeAbility
	{
		private readonly IAbilitySettingsContainer<EarthquakeAbilitySettingsLevel, EarthquakeAbilitySettings> settings;

		public IState CreateState(Giant giant, Patch patch)
		{
			return new EarthquakeState(Reus.Settings.Model.Ability.Earthquake, patch, settings);
		}

		/// <summary>
		/// The modifier argument plays no part. The radius is only the current level's Wave1Radius,
		/// so the reported range does not reflect Wave2Radius.
		/// </summary>
		public IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
		{
			return patch.GetRadialRange(settings.GetLevel(giant, Reus.Settings.Model.Ability.Earthquake).Wave1Radius);
		}

		public EarthquakeAbility(
			IAbilitySettingsContainer<EarthquakeAbilitySettingsLevel, EarthquakeAbilitySettings> settings)
		{
			this.settings = settings;
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get { return settings; } }

		public override void OnUpgraded(int oldLevel, int newLevel, Giant giant) { }

		public override void OnDowngraded(int oldLevel, int newLevel, Giant giant) { }

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			return AbilityEffectiveness.Effective;
		}
	}
}
