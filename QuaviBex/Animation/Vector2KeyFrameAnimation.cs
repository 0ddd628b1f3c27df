using Microsoft.Xna.Framework;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Animates a property between two Vector2 values using key frames.
    /// </summary>
    public class Vector2KeyFrameAnimation : KeyFrameAnimation<Vector2>
    {
        /// <summary>
        /// Gets the traits of value.
        /// </summary>
        /// <value>The traits of value.</value>
        public override IAnimationValueTraits<Vector2> Traits
        {
            // All Vector2 key frame animations share one Vector2Traits instance.
            get { return Singleton<Vector2Traits>.Instance; }
        }
    }
}
