using System;
using QuaviBex.Animation;
using QuaviBex.SkeletalAnimation.Events;

namespace QuaviBex.SkeletalAnimation
{
    /// <summary>
    /// Event arguments for events triggered by a skeletal animation.
    /// </summary>
    public class TriggerEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerEventArgs"/> class.
        /// </summary>
        /// <param name="event">The event that triggered the trigger.</param>
        /// <param name="animation">The animation that triggered the event.</param>
        public TriggerEventArgs(IEvent @event, AnimationInstance<SkeletonPose> animation)
        {
            // Both values are stored as passed; neither is checked for null.
            AnimationInstance = animation;
            Event = @event;
        }

        /// <summary>
        /// Gets the event that triggered the trigger.
        /// </summary>
        public IEvent Event { get; private set; }

        /// <summary>
        /// Gets the animation that triggered the event.
        /// </summary>
        public AnimationInstance<SkeletonPose> AnimationInstance { get; private set; }
    }
}
