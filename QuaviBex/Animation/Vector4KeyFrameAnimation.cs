/*
 * Gives key-frame animation the Vector4 traits, so that its frames are interpolated by those
 * traits.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    public class Vector4KeyFrameAnimation : KeyFrameAnimation<Vector4>
    {
        public override IAnimationValueTraits<Vector4> Traits
        {
            get
            {
                return QuaviBex.Animation.Traits.Vector4Traits.I;
            }
        }
    }
}
