using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Animates a Single value from a start value to a destination value.
    /// </summary>
    public class SingleFromToAnimation : FromToAnimation<float>
    {
        /// <summary>
        /// Gets the traits of value.
        /// </summary>
        /// <value>The traits of value.</value>
        public override IAnimationValueTraits<float> Traits
        {
            // Every float from/to animation shares this SingleTraits instance. The full
            // constructor defaults to a null easing function and EndBehavior.Remove, so callers
            // must pass another EndBehavior to get anything else.
            get { return Singleton<SingleTraits>.Instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleFromToAnimation"/> class.
        /// </summary>
        public SingleFromToAnimation()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleFromToAnimation"/> class.
        /// </summary>
        /// <param name="from">The start value.</param>
        /// <param name="to">The destination value.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="easingFunction">The easing function.</param>
        /// <param name="endBehavior">The end behavior.</param>
        public SingleFromToAnimation(float from, float to, float duration, IEasingFunction easingFunction = null, EndBehavior endBehavior = EndBehavior.Remove)
            : base(from, to, duration, easingFunction, endBehavior)
        { }
    }
}
