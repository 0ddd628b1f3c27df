/*
 * Three simple active abilities. PissCivOffAbility and MoveAbility target a patch and always
 * report Effective. PickupAmbassador targets an Ambassador item and is effective only when the
 * giant accepts ambassadors. Each ability stores its settings container for the Settings property
 * and, in CreateState, builds the matching state from the target patch or item.
 */
using Reus.Model.Civilizations;
using Reus.Model.Giants.Thought;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
    [Ability(Ability.PissCivOff, "PissCivOff")]
    internal class PissCivOffAbility : ActiveAbility, IActivePatchAbility
    {
        private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

        public IState CreateState(Giant giant, Patch patch)
        {
            // The state receives the target patch together with this ability's settings container.
            return new States.PissCivOffState(patch, settings);
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            return AbilityEffectiveness.Effective;
        }

        public PissCivOffAbility(IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
        {
            this.settings = settings;
        }

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }
    }

    [Ability(Ability.PickupAmbassador, "PickupAmbassador")]
    public class PickupAmbassador : ActiveAbility, IItemAbility<Ambassador>
    {
        private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public PickupAmbassador(IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
        {
            this.settings = settings;
        }

        public IState CreateState(Giant giant, IItem item)
        {
            // The cast assumes the item is an Ambassador; any other IItem throws
            // InvalidCastException.
            return new States.PickupAmbassadorState((Ambassador)item);
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant)
        {
            // The answer depends only on the giant, so every ambassador gets the same result for a
            // given giant.
            if (giant.AcceptsAmbassadors)
            {
                return AbilityEffectiveness.Effective;
            }
            return AbilityEffectiveness.NoEffect;
        }
    }

    [Ability(Ability.Move, "Move")]
    internal class MoveAbility : ActiveAbility, IActivePatchAbility
    {
        private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings;

        public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
        {
            get { return settings; }
        }

        public MoveAbility(IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
        {
            this.settings = settings;
        }

        public IState CreateState(Giant giant, Patch patch)
        {
            // Only the target patch reaches MoveState; the settings do not shape the move.
            return new States.MoveState(patch);
        }

        public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
        {
            // Move targets are not filtered here, because every patch is reported Effective.
            return AbilityEffectiveness.Effective;
        }
    }
}
