/*
 * Plants flora through CreateFloraState, adding only the swamp giant's herbs animation played
 * before the charge is spent.
 */
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.States
{
    internal class CreateHerbsState : CreateFloraState
    {
        public CreateHerbsState(Reus.Settings.Model.Ability ability,
            IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings, Patch patch)
            : base(ability, settings, patch, AnimationNames.SwampGiant_Herbs)
        {
        }
    }
}
