/*
 * Supplies the float operations that animation chains need: addition, linear interpolation,
 * copying and writing to a property. Both created and identity values are 0, and Recycle and Reset
 * do nothing, so no per-value storage is managed.
 */
namespace QuaviBex.Animation.Traits
{
    /// <summary>
    /// Animation traits for a single float value.
    /// </summary>
    public class SingleTraits : Singleton<SingleTraits>, IAnimationValueTraits<float>
    {
        private static readonly SingleTraits singleton = new SingleTraits();

        #region IAnimationValueTraits<float> Members

        public void Add(ref float a, ref float b, ref float result)
        {
            result = a + b;
        }

        public void Interpolate(ref float from, ref float to, float time, ref float result)
        {
            // Linear blend: from 2 to 6 at time 0.25 gives 2 + 4 × 0.25 = 3.
            result = from + (to - from) * time;
        }

        public void Create(ref float reference, out float value)
        {
            value = 0f;
        }

        public void Copy(ref float source, ref float target)
        {
            target = source;
        }

        public void SetIdentity(ref float identity)
        {
            identity = 0f;
        }

        public void Recycle(ref float value)
        {
        }

        public void Set(ref float value, IAnimatableProperty<float> property)
        {
            property.AnimationValue = value;
        }

        public void Reset(IAnimatableProperty<float> property)
        {
        }

        #endregion
    }
}
