/*
 * Supplies Vector4 arithmetic to the animation system: addition, linear interpolation, copying, a
 * zero identity, and writing a value to an animatable property. Vector4 is a value type, so Create
 * just returns the default vector, and Recycle and Reset do nothing.
 */
using Microsoft.Xna.Framework;
using QuaviBex.Animation;

namespace QuaviBex.Animation.Traits
{
    public class Vector4Traits : Singleton<Vector4Traits>, IAnimationValueTraits<Vector4>
    {
        private static readonly Vector4Traits singleton = new Vector4Traits();

        public void Add(ref Vector4 a, ref Vector4 b, ref Vector4 result)
        {
            result = a + b;
        }

        public void Interpolate(ref Vector4 from, ref Vector4 to, float time, ref Vector4 result)
        {
            // Lerp computes from + (to - from) * time; for example, from (0,0,0,0) to (2,4,6,8) at
            // time 0.5 gives (1,2,3,4).
            Vector4.Lerp(ref @from, ref to, time, out result);
        }

        public void Create(ref Vector4 reference, out Vector4 value)
        {
            value = default(Vector4);
        }

        public void Copy(ref Vector4 source, ref Vector4 target)
        {
            target = source;
        }

        public void SetIdentity(ref Vector4 identity)
        {
            identity = Vector4.Zero;
        }

        public void Recycle(ref Vector4 value)
        {
        }

        public void Set(ref Vector4 value, IAnimatableProperty<Vector4> property)
        {
            property.AnimationValue = value;
        }

        public void Reset(IAnimatableProperty<Vector4> property)
        {
        }
    }
}
