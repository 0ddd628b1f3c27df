/*
 * Places animals through CreateAnimalState, adding only the swamp giant's exotic-life animation
 * played before the charge is spent.
 */
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.States
{
    internal class ExoticLifeState : CreateAnimalState
    {
        public ExoticLifeState(Reus.Settings.Model.Ability ability, Patch patch,
            IAbilitySettingsContainer<CreateAnimalSettingsLevel, CreateAnimalSettings> settings)
            : base(ability, patch, settings, AnimationNames.SwampGiant_Exotic_Life)
        {
        }
    }
}
