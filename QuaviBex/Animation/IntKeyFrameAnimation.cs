using System.Linq;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Value traits for integers.
    /// </summary>
    internal class IntegerTraits : Singleton<IntegerTraits>, IAnimationValueTraits<int>
    {
        private static readonly IntegerTraits singleton = new IntegerTraits();

        /// <summary>
        /// Adds the two specified values.
        /// </summary>
        /// <param name="a">The first value.</param>
        /// <param name="b">The second value.</param>
        /// <param name="result">The sum of a and b.</param>
        public void Add(ref int a, ref int b, ref int result)
        {
            result = a + b;
        }

        public void Interpolate(ref int from, ref int to, float time, ref int result)
        {
            // Interpolation is unsupported; integer animations must keep EnableInterpolation off,
            // as IntKeyFrameAnimation does.
            throw new System.NotSupportedException("Integer values are not interpolated.");
        }

        /// <summary>
        /// Creates the initial empty value.
        /// </summary>
        /// <param name="reference">The reference value.</param>
        /// <param name="value">The created value.</param>
        public void Create(ref int reference, out int value)
        {
            value = 0;
        }

        /// <summary>
        /// Copies the source value to the target value.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="target">The target.</param>
        public void Copy(ref int source, ref int target)
        {
            target = source;
        }

        /// <summary>
        /// Fills the given trait.
        /// </summary>
        /// <param name="identity">The identity.</param>
        public void SetIdentity(ref int identity)
        {
            // Identity is zero, as for vectors.
            identity = 0;
        }

        /// <summary>
        /// Recycles the given value if necessary (to avoid gc load).
        /// </summary>
        /// <param name="value">The value.</param>
        public void Recycle(ref int value)
        {

        }

        /// <summary>
        /// Sets the value to the target object.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="property">The target object.</param>
        public void Set(ref int value, IAnimatableProperty<int> property)
        {
            property.AnimationValue = value;
        }

        /// <summary>
        /// Resets the value in the target object to its base value.
        /// </summary>
        /// <param name="property">The property to reset.</param>
        public void Reset(IAnimatableProperty<int> property)
        {

        }
    }

    /// <summary>
    /// Integer key-frame animation that steps between frames rather than interpolating.
    /// </summary>
    public class IntKeyFrameAnimation : KeyFrameAnimation<int>
    {
        public IntKeyFrameAnimation()
        {
            // Required because IntegerTraits.Interpolate throws.
            EnableInterpolation = false;
        }

        public override IAnimationValueTraits<int> Traits
        {
            get { return IntegerTraits.Instance; }
        }

        /// <summary>
        /// Dynamically sets the duration of this animation.
        /// </summary>
        public void SetDuration(float animationTime)
        {
            // Spaces frames evenly from zero, e.g. 4 frames over 2 seconds land at 0, 0.5, 1 and
            // 1.5; the last frame sits one step before the end.
            float step = animationTime / KeyFrames.Count;

            for (int i = 0; i < KeyFrames.Count; i++)
                KeyFrames[i].Time = System.TimeSpan.FromSeconds(step * i);
        }
    }


}
