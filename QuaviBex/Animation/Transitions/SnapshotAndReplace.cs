namespace QuaviBex.Animation.Transitions
{
    /// <summary>
    /// Takes a snapshot of the value from the storyboards starting on or before the start of this animation event. 
    /// </summary>
    public class SnapshotAndReplace : AnimationTransition
    {
        /// <summary>
        /// Initializes this instance in the specified animation manager.
        /// </summary>
        /// <param name="animationManager">The animation manager.</param>
        protected override void OnInitialize(AnimationManager animationManager)
        {
            // Registers its instance once in SnapshotAndReplace mode, then removes itself, so the
            // transition runs only at initialization.
            animationManager.AddAnimationInstance(AnimationInstance, AnimationTransitionMode.SnapshotAndReplace, null);
            animationManager.RemoveAnimationTransition(this);
        }
    }
}
