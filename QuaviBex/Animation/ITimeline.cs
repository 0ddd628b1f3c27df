using System;

namespace QuaviBex.Animation
{
    /// <summary>
    /// A timeline represents a description of some change to an object over time.
    /// It should not be confused with an animation -- a single instruction on how to change
    /// one property on a single object.
    /// </summary>
    public interface ITimeline
    {
        /// <summary>
        /// Creates the runtime instance that plays this timeline; the timeline itself only
        /// describes the change.
        /// </summary>
        AnimationInstance CreateInstance();

        /// <summary>
        /// Gets the total duration for which this timeline is active.
        /// </summary>
        TimeSpan TotalDuration { get; }

        /// <summary>
        /// Gets the behavior of the current animation when it is complete.
        /// </summary>
        EndBehavior EndBehavior { get; }

        /// <summary>
        /// Given the time since the start of the animation, computes
        /// the local time of the animation.
        /// </summary>
        /// <param name="time">The animation time elapsed since the target began.</param>
        /// <returns>The animation time, if any.</returns>
        TimeSpan? GetAnimationTime(TimeSpan time);

        /// <summary>
        /// Returns the state of the animation  given a certain elapsed time.
        /// </summary>
        /// <param name="time">The elapsed time since the target was initialized.</param>
        /// <returns>The state of the animation.</returns>
        AnimationState GetState(TimeSpan time);

        /// <summary>
        /// Held as a string, so the target is identified by name rather than by reference.
        /// </summary>
        string TargetObject { get; }
        
    }
}
