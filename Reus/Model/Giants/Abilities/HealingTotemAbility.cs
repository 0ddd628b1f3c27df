/*
 * Defines the Healing Totem ability, which is rated Effective on every patch. Each use creates a
 * HealingTotemState from only the ability id and the target patch. The settings container is not
 * passed to the state; it is only exposed through Settings. Level changes need no work here.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;


namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.HealingTotem, "HealingTotem")]
	internal class HealingTotemAbility : ActiveAbility, IActivePatchAbility
	{
		private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

		public IState CreateState(Giant giant, Patch patch)
		{
			return new HealingTotemState(Reus.Settings.Model.Ability.HealingTotem,patch);
		}

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			return AbilityEffectiveness.Effective;
		}

		public HealingTotemAbility(
			IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
		{
			this.settings = settings;
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get { return settings; } }

		public override void OnUpgraded(int oldLevel, int newLevel, Giant giant) { }

		public override void OnDowngraded(int oldLevel, int newLevel, Giant giant) { }
	}
}
