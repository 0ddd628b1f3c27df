/*
 * Defines the Aspect of the Predator giant ability, which targets animal assets and creates a new
 * predator state each time it is used on a patch.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Ability.AspectOfThePredator, "AspectOfThePredator")]
	internal class AspectOfThePredatorAbility : AspectAbility<AspectOfThePredatorSettingsLevel, AspectOfThePredatorSettings>
	{
		public AspectOfThePredatorAbility(IAbilitySettingsContainer<AspectOfThePredatorSettingsLevel, AspectOfThePredatorSettings> settings) : base(settings, NatureAssetType.Animals) { }


		#region Overrides AbilityBase

		/// <summary>
		/// Builds a fresh state from the given patch and this ability's settings; the giant
		/// argument is not used here.
		/// </summary>
		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfThePredatorState(patch, this.settings);
		}

		#endregion
	}
}
