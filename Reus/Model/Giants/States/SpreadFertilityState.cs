/*
 * A giant ability state that first moves the giant to the target patch, then spreads fertility
 * there if the ability still has charges. The spread plays an animation and triggers small and
 * then medium effects on the giant's patch at two named events. It then spends one charge and
 * gives the target patch a boost built from the ability's current level settings.
 */
namespace Reus.Model.Giants.States
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;
    using Reus.Model;
    using Reus.Model.Giants.Settings;
    using Reus.Settings.Model;

    [Guid("9537260E-CBC8-4969-9345-5B703BA5E34B")]
    internal class SpreadFertilityState : CoroutineState
    {
        private readonly Ability ability;
        private readonly Patch patch;
        private readonly IAbilitySettingsContainer<SpreadFertilityAbilitySettingsLevel, SpreadFertilityAbilitySettings> settings;

        public SpreadFertilityState(Ability ability, Patch patch, IAbilitySettingsContainer<SpreadFertilityAbilitySettingsLevel, SpreadFertilityAbilitySettings> settings)
        {
            this.ability = ability;
            this.patch = patch;
            this.settings = settings;
        }

        public override string Name
        {
            get { return "SpreadFertility"; }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            // The nested move state runs before anything else, so charges are checked after
            // arriving rather than when this state is built.
            yield return new MoveState(this.patch);

            // With no charges left, the state ends after the move, with no animation and no boost.
            if (giant.Abilities[this.ability].HasCharges)
            {
                this.IsOverridable = false;

                AnimationContext context = giant.Animation.Play("Spread Fertlity");
                yield return context.WaitForNamedEvent("First");
                // Triggers go to the patch the giant stands on, while the boost below goes to the
                // stored target patch.
                giant.Patch.Trigger("ForceSmall");
                yield return context.WaitForNamedEvent("Second");
                giant.Patch.Trigger("ForceMedium");
                // The charge is spent at the second event, before the animation finishes.
                giant.Abilities[this.ability].NumCharges -= 1;

                var currentLevel = this.settings.GetLevel(giant, this.ability);

                // The boost starts at the current game time and takes every value from the level.
                this.patch.Boost = new FertilityBoost(currentLevel.Level, currentLevel.CommonBoost, currentLevel.UncommonBoost, currentLevel.RareBoost, currentLevel.SuperRareBoost, currentLevel.MegaRareBoost, giant.Planet.GameTime, currentLevel.Type, false, currentLevel.Duration);

                yield return context.WaitForEnd();
            }
        }
    }
}
