using System;
using System.Linq;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Animates from the supplied source value towards a fixed target over Duration.
    /// </summary>
    public abstract class TargetAnimation<T> : Animation<T>
    {
        T target;

        /// <summary>
        /// Gets the total duration.
        /// </summary>
        public override TimeSpan TotalDuration
        {
            get { return this.Duration; }
        }

        /// <summary>
        /// Gets the value at the specified time.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="defaultSource">The default source value (when the animation does not define an explicit source).</param>
        /// <param name="defaultTarget">The default target value (when the animation does not define an explicit target).</param>
        /// <param name="result">The animation value at the specified time.</param>
        public override void GetValue(System.TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result)
        {
            float amount;

            // Any time at or past the end yields the target; the division below clamps to the 0..1
            // range.
            if (time >= this.TotalDuration)
                amount = 1.0f;
            else
                amount = (float)Math.Max(Math.Min(time.TotalSeconds / this.TotalDuration.TotalSeconds, 1.0), 0.0);

            // Easing is optional; without it progress is linear.
            if (this.EasingFunction != null)
                amount = this.EasingFunction.Ease(amount);

            // The source comes from the caller, so the animation defines only its end point.
            this.Traits.Interpolate(ref defaultSource, ref this.target, amount, ref result);
        }

        /// <summary>
        /// Gets or sets the duration of this animation. 
        /// </summary>
        public System.TimeSpan Duration { get; set; }

        /// <summary>
        /// Gets or sets the target value of this animation.
        /// </summary>
        public T Target { get { return this.target; } set { this.target = value; } }

        /// <summary>
        /// The one dimensional easing function.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public IEasingFunction EasingFunction { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetAnimation{T}"/> class.
        /// </summary>
        public TargetAnimation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TargetAnimation{T}"/> class.
        /// </summary>
        /// <param name="target">The target value.</param>
        /// <param name="duration">The animation duration.</param>
        /// <param name="ease">The easing function.</param>
        public TargetAnimation(T target, float duration, IEasingFunction ease)
        {
            this.target = target;
            this.Duration = TimeSpan.FromSeconds(duration);
            this.EasingFunction = ease;
        }
    }
}
