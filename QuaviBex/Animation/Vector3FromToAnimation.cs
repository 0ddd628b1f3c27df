/*
 * Specializes FromToAnimation for Vector3 values by supplying the shared Vector3Traits singleton
 * as its value traits. The from/to values, duration, optional easing and end behavior (Remove by
 * default) pass unchanged to the base constructor.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    public class Vector3FromToAnimation : FromToAnimation<Vector3>
    {
        public override IAnimationValueTraits<Vector3> Traits
        {
            get { return Singleton<Vector3Traits>.Instance;  }
        }

        public Vector3FromToAnimation()
        { }
        public Vector3FromToAnimation(Vector3 from, Vector3 to, float duration, IEasingFunction easingFunction = null, EndBehavior endBehavior = EndBehavior.Remove)
            : base(from, to, duration, easingFunction, endBehavior)
        {
        }
    }
}
