/*
 * A giant state that plays the wake-up animation without allowing interruption, then allows
 * overrides again and returns the giant to its idle animation.
 */
namespace Reus.Model.Giants.States
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    [Guid("017021EA-3C35-454F-8F29-F0F13AFADCB5")]
    public class ReawakenState : CoroutineState
    {
        public override string Name
        {
            get
            {
                return "Reawaken";
            }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            this.IsOverridable = false;

            AnimationContext context = giant.Animation.Play("Sleep_3 (wakeup)");

            yield return context.WaitForEnd();
            // Overrides are allowed only after the wake-up animation has ended.
            this.IsOverridable = true;
            giant.Animation.Play("Idle");
        }
    }
}
