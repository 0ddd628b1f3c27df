using Microsoft.Xna.Framework;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Animates the color value bertween two colors using key frames.
    /// </summary>
    public class ColorKeyFrameAnimation : KeyFrameAnimation<Color>
    {
        /// <summary>
        /// Gets the traits of value.
        /// </summary>
        /// <value>The traits of value.</value>
        public override IAnimationValueTraits<Color> Traits
        {
            // All Color key frame animations share one ColorTraits instance.
            get { return Singleton<ColorTraits>.Instance; }
        }
    }
}
