/*
 * Defines the CreateNicePlace ability, which is rated Effective on every patch. Each use creates a
 * CreateNicePlaceState for the target patch with this settings container, and the same container
 * is also exposed through Settings. The class does not override OnUpgraded or OnDowngraded, so
 * ActiveAbility's own versions run.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.CreateNicePlace, "CreateNicePlace")]
	internal class CreateNicePlaceAbility : ActiveAbility, IActivePatchAbility
	{
		private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

		#region IActivePatchAbility Members

		public IState CreateState(Giant giant, Patch patch)
		{
			return new CreateNicePlaceState(patch, settings);
		}

		#endregion

		#region IActiveAbility Members

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			return AbilityEffectiveness.Effective;
		}

		#endregion

		public CreateNicePlaceAbility(IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
		{
			this.settings = settings;
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
		{
			get { return settings; }
		}
	}
}
