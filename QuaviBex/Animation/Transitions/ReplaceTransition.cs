/*
 * Brings in a new animation instance in one of two ways. It can replace the active instances at
 * once, or it can fade its weight from 0 to 1 over a set time while composing it with them. With a
 * fade, OnInitialize starts the weight animation and OnUpdate waits for that animation's instance
 * to reach Removed. At that point it makes the new instance the only active one and removes the
 * transition.
 */
using System;

using QuaviBex.Animation.Easing;

namespace QuaviBex.Animation.Transitions
{
    public class ReplaceTransition : AnimationTransition
    {
        TimeSpan? fadeInDuration;
        AnimationController weightController;

        public ReplaceTransition(TimeSpan fadeInDuration)
        {
            // A zero duration is stored as null, so it takes the immediate replace path.
            this.fadeInDuration = fadeInDuration == TimeSpan.Zero ? null : (TimeSpan?)fadeInDuration;

        }

        public ReplaceTransition()
        {
            fadeInDuration = null;
        }

        protected override void OnInitialize(AnimationManager animationManager)
        {
            if (this.fadeInDuration.HasValue)
            {

                SingleFromToAnimation fadeIn = new SingleFromToAnimation(0, 1.0f, (float)this.fadeInDuration.Value.TotalSeconds,
                                                                         new HermiteEase(EasingMode.EaseInOut)
                                                                         { Mode = EasingMode.EaseInOut }, EndBehavior.Remove);

                this.weightController = animationManager.StartAnimation(fadeIn, this.AnimationInstance.AnimatableWeight);
                // Updating and applying at once gives the weight its first value before the
                // instance is added.
                this.weightController.UpdateAndApply();

                animationManager.AddAnimationInstance(this.AnimationInstance, AnimationTransitionMode.Compose);
            }
            else
            {
                animationManager.AddAnimationInstance(this.AnimationInstance, AnimationTransitionMode.Replace);
                animationManager.RemoveAnimationTransition(this);
            }
        }

        protected override void OnUpdate(AnimationManager animationManager)
        {
            if (this.fadeInDuration.HasValue && this.weightController.AnimationInstance.State == AnimationInstance.AnimationState.Removed)
            {
                animationManager.SetSingularActiveAnimationInstance(this.AnimationInstance);
                animationManager.RemoveAnimationTransition(this);
            }
        }

    }
}
