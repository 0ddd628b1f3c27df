/*
 * Domestic-life ability that binds the DomesticLife id and its settings to the shared
 * animal-creation checks, and builds a DomesticLifeState to carry it out on a patch.
 */
using Reus.Model.Animals;

namespace Reus.Model.Giants.Abilities
{
    [Ability(Reus.Settings.Model.Ability.DomesticLife, "DomesticLife")]
    class DomesticLifeAbility : CreateAnimalAbility
    {
        public DomesticLifeAbility(IAbilitySettingsContainer<Reus.Model.Giants.Settings.CreateAnimalSettingsLevel, Reus.Model.Giants.Settings.CreateAnimalSettings> settings) 
            : base(Reus.Settings.Model.Ability.DomesticLife, settings) { }

        public override IState CreateState(Giant giant, Patch patch)
        {
            return new Giants.States.DomesticLifeState(ability, patch, settings);
        }
    }
}
