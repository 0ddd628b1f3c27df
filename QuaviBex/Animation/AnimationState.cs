namespace QuaviBex.Animation
{
    /// <summary>
    /// Reported by ITimeline.GetState for an elapsed time; Filling means the final value is still
    /// being held.
    /// </summary>
    public enum AnimationState
    {
        /// <summary>
        /// The instance is not currently playing.
        /// </summary>
        Stopped,

        /// <summary>
        /// The instance is not currently playing.
        /// </summary>
        Delayed,

        /// <summary>
        /// The instance is currently advancing in time from its initial state to its completed state.
        /// </summary>
        Playing,

        /// <summary>
        /// The instance has finished playing, but is maintaining its final state.
        /// </summary>
        Filling
    }
}
