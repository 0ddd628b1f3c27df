using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Float animation towards a target value.
    /// </summary>
    public class SingleTargetAnimation : TargetAnimation<float>
    {
        public override IAnimationValueTraits<float> Traits
        {
            get { return SingleTraits.Instance; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTargetAnimation"/> class.
        /// </summary>
        public SingleTargetAnimation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleTargetAnimation"/> class.
        /// </summary>
        /// <param name="target">The target value.</param>
        /// <param name="duration">The animation duration.</param>
        /// <param name="ease">The easing function.</param>
        public SingleTargetAnimation(float target, float duration, IEasingFunction ease = null)
            : base(target, duration, ease)
        {
        }
    }
}
