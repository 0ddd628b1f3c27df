using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	/// <summary>
	/// Boosts the fertility of the patch the giant walks to; any patch takes the boost, so it is
	/// always reported as effective.
	/// </summary>
	[Ability(Reus.Settings.Model.Ability.SpreadFertility, "SpreadFertility")]
	internal class SpreadFertilityAbility : ActiveAbility, IActivePatchAbility
	{
		private readonly IAbilitySettingsContainer<SpreadFertilityAbilitySettingsLevel, SpreadFertilityAbilitySettings> settings;

		public SpreadFertilityAbility(
			IAbilitySettingsContainer<SpreadFertilityAbilitySettingsLevel, SpreadFertilityAbilitySettings> settings)
		{
			this.settings = settings;
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get { return settings; } }

		public IState CreateState(Giant giant, Patch patch)
		{
			return new SpreadFertilityState(Reus.Settings.Model.Ability.SpreadFertility, patch, settings);
		}

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			return AbilityEffectiveness.Effective;
		}
	}
}
