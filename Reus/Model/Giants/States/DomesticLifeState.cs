/*
 * Places animals through CreateAnimalState, adding only the ocean giant's domestic-life animation
 * played before the charge is spent.
 */
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.States
{
    internal class DomesticLifeState : CreateAnimalState
    {
        public DomesticLifeState(Reus.Settings.Model.Ability ability, Patch patch,
            IAbilitySettingsContainer<CreateAnimalSettingsLevel, CreateAnimalSettings> settings)
            : base(ability, patch, settings, AnimationNames.OceanGiant_DomesticLife)
        {
        }
    }
}
