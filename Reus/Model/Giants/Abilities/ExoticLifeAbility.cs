/*
 * Exotic-animal ability: the ExoticAnimals id goes to the base for the shared effectiveness check,
 * and CreateState hands the id, patch and settings to an ExoticLifeState.
 */
namespace Reus.Model.Giants.Abilities
{
    [Ability(Reus.Settings.Model.Ability.ExoticAnimals, "ExoticAnimals")]
    class ExoticLifeAbility : CreateAnimalAbility
    {
        public ExoticLifeAbility(IAbilitySettingsContainer<Reus.Model.Giants.Settings.CreateAnimalSettingsLevel, Reus.Model.Giants.Settings.CreateAnimalSettings> settings) 
            : base(Reus.Settings.Model.Ability.ExoticAnimals, settings) { }

        public override IState CreateState(Giant giant, Patch patch)
        {
            return new Giants.States.ExoticLifeState(ability, patch, settings);
        }
    }
}
