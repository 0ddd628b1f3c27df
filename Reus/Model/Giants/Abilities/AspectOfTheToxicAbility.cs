/*
 * Registers Aspect of the Toxic as an aspect ability for flora, the same asset type as Aspect of
 * the Growth. Each use builds an AspectOfTheToxicState for the target patch.
 */
using Reus.Settings.Model;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.AspectOfTheToxic, "AspectOfTheToxic")]
	internal class AspectOfTheToxicAbility : AspectAbility<AspectOfTheToxicSettingsLevel, AspectOfTheToxicSettings>
	{
		public AspectOfTheToxicAbility(IAbilitySettingsContainer<AspectOfTheToxicSettingsLevel, AspectOfTheToxicSettings> settings)
			: base(settings, NatureAssetType.Flora) { }

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfTheToxicState(patch, settings);
		}
	}
}
