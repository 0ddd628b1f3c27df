/*
 * Registers Aspect of the Noble as an aspect ability for mine assets. Each use builds an
 * AspectOfTheNobleState for the target patch, which shares this ability's settings container.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.AspectOfTheNoble, "AspectOfTheNoble")]
	internal class AspectOfTheNobleAbility : AspectAbility<AspectOfTheNobleSettingsLevel, AspectOfTheNobleSettings>
	{
		public AspectOfTheNobleAbility(IAbilitySettingsContainer<AspectOfTheNobleSettingsLevel, AspectOfTheNobleSettings> settings)
			: base(settings, NatureAssetType.Mines) { }

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfTheNobleState(patch, settings);
		}
	}
}
