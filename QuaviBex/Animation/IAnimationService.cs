using Microsoft.Xna.Framework;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Each frame, Update advances active animations from the GameTime and Apply pushes the
    /// resulting values to their targets. Both StartAnimation overloads accept a null transition,
    /// which leaves the choice to the implementation. StopAnimation acts on the property's whole
    /// chain, not on a single controller, so every animation stacked on that property stops
    /// together.
    /// </summary>
    public interface IAnimationService
    {
        /// <summary>
        /// Creates a new animation controller to an animatable object given its name.
        /// </summary>
        /// <param name="timeline">The timeline to apply.</param>
        /// <param name="property">The animatable property to target.</param>
        /// <param name="transition">The transition type to use.</param>
        /// <returns>An animation controller.</returns>
        AnimationController StartAnimation(ITimeline timeline, IAnimatableProperty property, QuaviBex.Animation.Transitions.AnimationTransition transition = null);

        /// <summary>
        /// Creates a new animation controller to an animatable object.
        /// </summary>
        /// <param name="timeline">The timeline to apply.</param>
        /// <param name="animatableObject">The object to target.</param>
        /// <param name="transition">The transition type to use.</param>
        /// <returns>An animation controller.</returns>
        AnimationController StartAnimation(ITimeline timeline, IAnimatableObject animatableObject, QuaviBex.Animation.Transitions.AnimationTransition transition = null);

        /// <summary>
        /// Stops all animations at the given targeted property's animation chain.
        /// </summary>
        /// <param name="property">The targeted property.</param>
        void StopAnimation(IAnimatableProperty property);

        /// <summary>
        /// Gets the number of currently active animations.
        /// </summary>
        int ActiveAnimations { get; }

        /// <summary>
        /// Updates the state of the service given the current GameTime.
        /// </summary>
        /// <param name="gameTime">The current time.</param>
        void Update(GameTime gameTime);

        /// <summary>
        /// Applies the final values of animations to their respective targets.
        /// </summary>
        void Apply();
    }
}
