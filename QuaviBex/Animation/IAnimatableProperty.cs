namespace QuaviBex.Animation
{
    /// <summary>
    /// Represents an object's property which can be animated.
    /// </summary>
    public interface IAnimatableProperty
    {
        /// <summary>
        /// Gets a value which represents the state of the property
        /// before animation is applied.
        /// </summary>
        object BaseValue { get; }

        /// <summary>
        /// Gets a value indicating if <see cref="IAnimatableProperty.BaseValue"/> has been set.
        /// </summary>
        bool HasBaseValue { get; }

        /// <summary>
        /// Gets a value which represents the animated state of the property.
        /// </summary>
        object AnimationValue { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the property
        /// is animated.
        /// </summary>
        bool IsAnimated { get; set; }
    }

    /// <summary>
    /// Represents an object's property which can be animated.
    /// </summary>
    /// <typeparam name="T">The type of the property's value.</typeparam>
    public interface IAnimatableProperty<T> : IAnimatableProperty
    {
        /// <summary>
        /// Gets a value which represents the state of the property
        /// before animation is applied.
        /// </summary>
        new T BaseValue { get; }

        /// <summary>
        /// Gets or sets a value which represents the animated state of the property.
        /// </summary>
        new T AnimationValue { get; set; }
    }
}
