/*
 * Holds a base value and an animation value side by side, with IsAnimated choosing which one Value
 * returns; writing Value changes only the base, and no change events are raised.
 */
namespace QuaviBex.Animation
{
    /// <summary>
    /// Provides a simple implementation of the <see cref="IAnimatableProperty{T}"/> interface.
    /// </summary>
    internal class SimpleAnimationProperty<T> : IAnimatableProperty<T>
    {
        #region IAnimatableProperty<T> Members

        object IAnimatableProperty.BaseValue
        {
            get { return BaseValue; }
        }

        public T AnimationValue { get; set; }

        public T BaseValue { get; private set; }

        /// <summary>
        /// Always true, because BaseValue starts as default(T) rather than being absent.
        /// </summary>
        public bool HasBaseValue
        {
            get { return true; }
        }

        object IAnimatableProperty.AnimationValue
        {
            get { return AnimationValue; }
        }

        public bool IsAnimated { get; set; }

        public T Value
        {
            get
            {
                if (!IsAnimated)
                    return BaseValue;

                return AnimationValue;
            }
            set { BaseValue = value; }
        }

        #endregion
    }
}
