/*
 * Makes Chemical Rocks a mine-creating ability. Each use builds a ChemicalRocksState from the
 * ability id and settings kept by the CreateMineAbility base, plus the target patch.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.ChemicalRocks, "ChemicalRocks")]
	internal class ChemicalRocksAbility : CreateMineAbility
	{
		public ChemicalRocksAbility(IAbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings> settings)
			: base(Reus.Settings.Model.Ability.ChemicalRocks, settings) { }

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new ChemicalRocksState(ability, patch, settings);
		}
	}
}
