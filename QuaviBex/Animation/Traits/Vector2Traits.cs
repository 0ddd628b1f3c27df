/*
 * Supplies the arithmetic an animation needs for Vector2 values: addition, linear interpolation,
 * copying, a zero identity and writing to an animatable property. Vectors are value types, so
 * creation, recycling and reset have no resources to manage.
 */
using Microsoft.Xna.Framework;

namespace QuaviBex.Animation.Traits
{
    public class Vector2Traits : Singleton<Vector2Traits>, IAnimationValueTraits<Vector2>
    {
        private static readonly Vector2Traits singleton = new Vector2Traits ();

        public void Add (ref Vector2 a, ref Vector2 b, ref Vector2 result)
        {
            result = a + b;
        }

        public void Interpolate (ref Vector2 from, ref Vector2 to, float time, ref Vector2 result)
        {
            // From (0,0) to (10,20) at time 0.25 gives (2.5,5).
            Vector2.Lerp (ref from, ref to, time, out result);
        }

        public void Create (ref Vector2 reference, out Vector2 value)
        {
            // The reference argument is ignored; every new value starts at zero.
            value = new Vector2 ();
        }

        public void Copy (ref Vector2 source, ref Vector2 target)
        {
            target = source;
        }

        public void SetIdentity (ref Vector2 identity)
        {
            // Zero is the identity for the addition performed by Add.
            identity = Vector2.Zero;
        }

        public void Recycle (ref Vector2 value)
        {
        }

        public void Set (ref Vector2 value, IAnimatableProperty<Vector2> property)
        {
            property.AnimationValue = value;
        }

        public void Reset (IAnimatableProperty<Vector2> property)
        {
        }
    }
}
