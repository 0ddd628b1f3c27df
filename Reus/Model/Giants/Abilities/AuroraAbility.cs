/*
 * Defines the Aurora ability, which is rated Effective on every patch. Each use creates an
 * AuroraState that carries the Aurora ability id, the target patch and this settings container.
 * Upgrading or downgrading does nothing here, because per-level values are read from the container
 * only when the state runs.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.Aurora, "Aurora")]
	internal class AuroraAbility : ActiveAbility, IActivePatchAbility
	{
		private readonly IAbilitySettingsContainer<AuroraAbilitySettingsLevel, AuroraAbilitySettings> settings;

		public AuroraAbility(
			IAbilitySettingsContainer<AuroraAbilitySettingsLevel, AuroraAbilitySettings> settings)
		{
			this.settings = settings;
		}

		/// <summary>
		/// Returns the typed container through the base property, whose declared type is the
		/// general settings container.
		/// </summary>
		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get { return settings; } }

		public override void OnUpgraded(int oldLevel, int newLevel, Giant giant) { }

		public override void OnDowngraded(int oldLevel, int newLevel, Giant giant) { }

		public IState CreateState(Giant giant, Patch patch)
		{
			return new AuroraState(Reus.Settings.Model.Ability.Aurora, patch, settings);
		}

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			return AbilityEffectiveness.Effective;
		}
	}
}
