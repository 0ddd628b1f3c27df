/*
 * Registers Aspect of the Growth as an aspect ability for flora assets. Each use builds an
 * AspectOfTheGrowthState for the target patch, which shares this ability's settings container.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.AspectOfTheGrowth, "AspectOfTheGrowth")]
	internal class AspectOfTheGrowthAbility : AspectAbility<AspectOfTheGrowthSettingsLevel, AspectOfTheGrowthSettings>
	{
		public AspectOfTheGrowthAbility(IAbilitySettingsContainer<AspectOfTheGrowthSettingsLevel, AspectOfTheGrowthSettings> settings)
			: base(settings, NatureAssetType.Flora) { }

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfTheGrowthState(patch, settings);
		}
	}
}
