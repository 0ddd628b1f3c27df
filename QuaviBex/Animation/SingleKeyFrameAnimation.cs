/*
 * Animates float values by key frame, taking its value operations from the shared SingleTraits
 * instance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    public class SingleKeyFrameAnimation : KeyFrameAnimation<float>
    {
        public override IAnimationValueTraits<float> Traits
        {
            get { return SingleTraits.Instance; }
        }
    }
}
