/*
 * Coroutine that walks a giant to a patch and, if the ability still has a charge, plays the
 * planting animation and fires the patch and mineral effect triggers. It then runs the inherited
 * mine creation as a nested step and waits for the animation to finish. The state's name is the
 * ability's own name.
 */
namespace Reus.Model.Giants.States
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    using QuaviBex;
    using Reus.Settings.Model;
    using Reus.Model.Giants.Settings;

    /// <summary>
    /// A coroutine state in which a giant moves to a patch and creates precious metals on it.
    /// </summary>
    [System.Runtime.InteropServices.Guid("06C3C385-A448-4CF5-BF03-4195463A05F5")]
    public class PreciousMetalsState : CreateMineState
    {
        public PreciousMetalsState(Ability ability, Patch patch, IAbilitySettingsContainer<CreateMineSettingsLevel, AbilitySettings> settings) : 
            base(ability, patch, settings)
        {
        }

        /// <summary>
        /// Gets the name of this eventprocessor.
        /// </summary>
        public override string Name
        {
            get { return this.ability.ToString(); }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(this.patch, 0);

            if (giant.Abilities[this.ability].HasCharges)
            {
                this.IsOverridable = false;
                var context = giant.Animation.Play("Precious Metals", 0.3f);
                yield return context.WaitForNamedEvent("Plant");

                this.patch.Trigger("ForceMedium");
                // The mineral effect is yielded on the giant's current patch, so the inherited
                // mine step starts only after it completes.
                yield return TriggerHelper.OutwardsIn(giant.Patch, 2, "CreateMineralEffect", 0.3f);

                yield return base.OnProcess(giant);

                yield return context.WaitForEnd(1);
            }
        }
    }
}
