/*
 * A giant state that marks the giant as going to sleep, plays the go-to-sleep animation without
 * allowing interruption, then marks it asleep and plays the sleep loop animation.
 */
namespace Reus.Model.Giants.States
{
    using System;
    using System.Collections;
    using System.Runtime.InteropServices;

    [Guid("BF52F07C-B91B-466B-9226-73EF51D6CC2B")]
    public class SleepState : CoroutineState
    {
        public override string Name
        {
            get
            {
                return "Sleep";
            }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            this.IsOverridable = false;
            giant.IsGoingToSleep = true;
            
            AnimationContext context = giant.Animation.Play("Sleep_1 (go to sleep)", 0.3f);

            yield return context.WaitForEnd();
            // IsAsleep is set only after the go-to-sleep animation ends, and IsGoingToSleep is not
            // cleared here.
            giant.IsAsleep = true;
            giant.Animation.Play("Sleep_2 (loop)", 0.3f);
        }
    }
}
