using Microsoft.Xna.Framework;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Animates a property between two Color values.
    /// </summary>
    public class ColorTargetAnimation : TargetAnimation<Color>
    {
        /// <summary>
        /// Gets the traits of value.
        /// </summary>
        /// <value>The traits of value.</value>
        public override IAnimationValueTraits<Color> Traits
        {
            // Every ColorTargetAnimation returns the same ColorTraits instance, so the traits must
            // hold no per-animation state.
            get { return Singleton<ColorTraits>.Instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorTargetAnimation"/> class.
        /// </summary>
        public ColorTargetAnimation()
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColorTargetAnimation"/> class.
        /// </summary>
        /// <param name="target">The destination value.</param>
        /// <param name="duration">The duration.</param>
        /// <param name="ease">The easing function.</param>
        public ColorTargetAnimation(Color target, float duration, IEasingFunction ease = null)
            : base(target, duration, ease)
        { }
    }
}
