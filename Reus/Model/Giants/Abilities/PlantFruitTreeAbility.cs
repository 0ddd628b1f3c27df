/*
 * Registers the plant-fruit-tree ability as a flora ability whose cast creates a
 * CreateFruitTreeState from the base class's ability and settings and the target patch.
 */
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	[Ability(Reus.Settings.Model.Ability.PlantFruitTree, "PlantFruitTree")]
	internal class PlantFruitTreeAbility : CreateFloraAbility
	{
		public PlantFruitTreeAbility(IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings)
			: base(Reus.Settings.Model.Ability.PlantFruitTree, settings)
		{
		}

		public override IState CreateState(Giant giant, Patch patch)
		{
			return new CreateFruitTreeState(ability, settings, patch);
		}
	}
}
