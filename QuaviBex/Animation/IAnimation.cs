namespace QuaviBex.Animation
{
    /// <summary>
    /// Defines an animation. An animation changes a specified
    /// property over time. Unlike a timeline, it can only animate
    /// a single object.
    /// </summary>
    public interface IAnimation : ITimeline
    {
        /// <summary>
        /// Gets the name of the property this animation applies to.
        /// </summary>
        string TargetProperty { get; }
    }
}
