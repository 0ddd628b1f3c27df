/*
 * Registers the AspectOfTheDeep ability through its attribute and ties it to mine nature assets in
 * the base constructor. Each use creates an AspectOfTheDeepState that carries the target patch and
 * this ability's settings.
 */
using Reus.IO;
using QuaviBex;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	/// <summary>
	/// Aspect of the deep.
	/// </summary>
	[Ability(Reus.Settings.Model.Ability.AspectOfTheDeep, "AspectOfTheDeep")]
	class AspectOfTheDeepAbility : AspectAbility<AspectOfTheDeepSettingsLevel, AspectOfTheDeepSettings>
	{
		public AspectOfTheDeepAbility(IAbilitySettingsContainer<AspectOfTheDeepSettingsLevel, AspectOfTheDeepSettings> settings)
			: base(settings, NatureAssetType.Mines)
		{
		}

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new AspectOfTheDeepState(patch, this.settings);
		}
	}
}
