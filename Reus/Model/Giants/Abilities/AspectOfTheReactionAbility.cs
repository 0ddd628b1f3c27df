/*
 * Defines the Aspect of the Reaction giant ability, which targets mine assets and creates a new
 * reaction state each time it is used on a patch.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Ability.AspectOfTheReaction, "AspectOfTheReaction")]
	internal class AspectOfTheReactionAbility : AspectAbility<AspectOfTheReactionSettingsLevel, AspectOfTheReactionSettings>
	{
		public AspectOfTheReactionAbility(IAbilitySettingsContainer<AspectOfTheReactionSettingsLevel, AspectOfTheReactionSettings> settings) : base(settings, NatureAssetType.Mines) { }


		#region Overrides AbilityBase

		/// <summary>
		/// Builds a fresh state from the given patch and this ability's settings; the giant
		/// argument is not used here.
		/// </summary>
		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfTheReactionState(patch, this.settings);
		}

		#endregion
	}
}
