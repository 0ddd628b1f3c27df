/*
 * Registers Aspect of the Herd as an aspect ability for animal assets. Each use builds an
 * AspectOfTheHerdState for the target patch, which shares this ability's settings container.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.AspectOfTheHerd, "AspectOfTheHerd")]
	internal class AspectOfTheHerdAbility : AspectAbility<AspectOfTheHerdSettingsLevel, AspectOfTheHerdSettings>
	{
		public AspectOfTheHerdAbility(IAbilitySettingsContainer<AspectOfTheHerdSettingsLevel, AspectOfTheHerdSettings> settings)
			: base(settings, NatureAssetType.Animals) { }

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfTheHerdState(patch, settings);
		}
	}
}
