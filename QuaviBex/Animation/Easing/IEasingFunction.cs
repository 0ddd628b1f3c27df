using Microsoft.Xna.Framework;

namespace QuaviBex.Animation.Easing
{
    /// <summary>
    /// Describes an easing function which is used to create an ease-in,
    /// ease-out, or other easing effect on an animation.
    /// </summary>
    public interface IEasingFunction
    {
        /// <summary>
        /// Given a normalized time describing the current linear time,
        /// returns a normalized time function representing the
        /// eased functional time.
        /// </summary>
        /// <param name="normalizedTime">In: normalized linear time (0-1)</param>
        /// <returns>Normalized Eased Time (0-1)</returns>
        float Ease(float normalizedTime);
    }
}
