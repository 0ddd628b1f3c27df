/*
 * Specializes FromToAnimation for Vector2 values by supplying the shared Vector2Traits singleton
 * as its value traits. The from/to values, duration, optional easing and end behavior (Remove by
 * default) pass straight to the base.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    public class Vector2FromToAnimation : FromToAnimation<Vector2>
    {
        public override IAnimationValueTraits<Vector2> Traits { get { return Singleton<Vector2Traits>.Instance; } }

        public Vector2FromToAnimation()
        { }
        public Vector2FromToAnimation(Vector2 from, Vector2 to, float duration, IEasingFunction easingFunction = null, EndBehavior endBehavior = EndBehavior.Remove)
            : base(from, to, duration, easingFunction, endBehavior)
        {
        }
    }
}
