/*
 * Ability state that, when its patch is a city centre, raises the owning civilization's apathy,
 * greed and toxicity by 60 each through additive modifiers of Initial priority, then finishes
 * after one yield. It also exposes its settings and an ocean-floor curve helper.
 */
namespace Reus.Model.Giants.States
{
    using System;
    using System.Collections;
    using Reus.Model.Giants;
    using Reus.Settings.Model;
    using Reus.Model.Civilizations;

    [System.Runtime.InteropServices.Guid("A1FB84ED-034F-4564-9EFE-4366E0466196")]
    internal class PissCivOffState : CoroutineState, IAbilityState
    {
        private readonly Patch patch;
        private readonly IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings; 

        public PissCivOffState(Patch patch, IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> settings)
        {
            this.patch = patch;
            this.settings = settings;
        }

        public override string Name
        {
            get { return "PissCivOff"; }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            if (this.patch.IsCityCenter)
            {
                // Modifiers are added on every run and nothing here removes them, so two runs on
                // the same city add 120 to each value.
                this.patch.Owner.Apathy.Add(new AdditiveValueChainModifier(60, ValueChainModifierPriority.Initial));
                this.patch.Owner.Greed.Add(new AdditiveValueChainModifier(60, ValueChainModifierPriority.Initial));
                this.patch.Owner.Toxicity.Add(new AdditiveValueChainModifier(60, ValueChainModifierPriority.Initial));
            }

            yield return null;
        }

        public float EvaluateOceanFloorCurve(int i)
        {
            // The sine product stays within -1 to 1 and is scaled by 3, so results lie between -18
            // and -12; i = 0 gives -15.
            return -15 + (float)(Math.Sin(i) * 2 * Math.Sin(i / 3f) * 0.5 * Math.Sin(i / 15f)) * 3;
        }

        public IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings 
        {
            get
            {
                return this.settings;
            }   
        }
    }
}
