using System.Linq;
using Microsoft.Xna.Framework;

namespace QuaviBex.Animation.Traits
{
    /// <summary>
    /// Value traits for Vector3.
    /// </summary>
    public class Vector3Traits : Singleton<Vector3Traits>, IAnimationValueTraits<Vector3>
    {
        private static readonly Vector3Traits singleton = new Vector3Traits();


        /// <summary>
        /// Adds the two specified values.
        /// </summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <param name="result">The sum of a and b.</param>
        public void Add(ref Vector3 a, ref Vector3 b, ref Vector3 result)
        {
            result = a + b;
        }

        /// <summary>
        /// Interpolates the value.
        /// </summary>
        /// <param name="from">The start value.</param>
        /// <param name="to">The end value.</param>
        /// <param name="time">The time.</param>
        /// <param name="result">The interpolated value.</param>
        public void Interpolate(ref Vector3 from, ref Vector3 to, float time, ref Vector3 result)
        {
            // Linear interpolation component by component; time 0 gives from and time 1 gives to.
            Vector3.Lerp(ref from, ref to, time, out result);
        }

        /// <summary>
        /// Creates the initial empty value.
        /// </summary>
        /// <param name="reference">The reference value.</param>
        /// <param name="value">The created value.</param>
        public void Create(ref Vector3 reference, out Vector3 value)
        {
            // Created values start at zero regardless of the reference.
            value = new Vector3();
        }

        /// <summary>
        /// Copies the source value to the target value.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        public void Copy(ref Vector3 source, ref Vector3 target)
        {
            target = source;
        }

        /// <summary>
        /// Fills the given trait.
        /// </summary>
        /// <param name="identity">The identity.</param>
        public void SetIdentity(ref Vector3 identity)
        {
            // Identity is the zero vector, so adding it leaves a value unchanged.
            identity = Vector3.Zero;
        }

        /// <summary>
        /// Recycles the given value if necessary (to avoid gc load).
        /// </summary>
        /// <param name="value">The value.</param>
        public void Recycle(ref Vector3 value)
        {
        }

        /// <summary>
        /// Sets the value to the target object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="property">The target object.</param>
        public void Set(ref Vector3 value, IAnimatableProperty<Vector3> property)
        {
            property.AnimationValue = value;
        }

        /// <summary>
        /// Resets the value in the target object to its base value.
        /// </summary>
        /// <param name="property">The property to reset.</param>
        public void Reset(IAnimatableProperty<Vector3> property)
        {

        }

    }
}
