/*
 * Animates Vector3 values by key frame, using Vector3Traits for interpolation, addition and
 * copying.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    public class Vector3KeyFrameAnimation : KeyFrameAnimation<Vector3>
    {
        public override IAnimationValueTraits<Vector3> Traits
        {
            get { return Vector3Traits.Instance; }
        }
    }
}
