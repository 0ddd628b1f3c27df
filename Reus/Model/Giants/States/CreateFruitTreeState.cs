/*
 * Plants flora through CreateFloraState, adding only the fruit-tree planting animation played
 * before the charge is spent.
 */
using Reus.Model.Giants.Settings;

namespace Reus.Model.Giants.States
{
    internal class CreateFruitTreeState : CreateFloraState
    {
        public CreateFruitTreeState(Reus.Settings.Model.Ability ability,
            IAbilitySettingsContainer<CreateFloraSettingsLevel, CreateFloraSettings> settings, Patch patch)
            : base(ability, settings, patch, AnimationNames.ForestGiant_Plant_Fruit_Tree)
        {
        }
    }
}
