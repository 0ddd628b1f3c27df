/*
 * Specializes FromToAnimation for Vector4 values by supplying the shared Vector4Traits singleton
 * as its value traits. The from/to values, duration, optional easing and end behavior (Remove by
 * default) pass unchanged to the base constructor.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    public class Vector4FromToAnimation : FromToAnimation<Vector4>
    {
        public override IAnimationValueTraits<Vector4> Traits
        {
            get { return Singleton<Vector4Traits>.Instance; }
        }

        public Vector4FromToAnimation()
        { }
        public Vector4FromToAnimation(Vector4 from, Vector4 to, float duration, IEasingFunction easingFunction = null, EndBehavior endBehavior = EndBehavior.Remove)
            : base(from, to, duration, easingFunction, endBehavior)
        {
        }
    }
}
