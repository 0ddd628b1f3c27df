using QuaviBex.Animation;

namespace QuaviBex.Game
{
    /// <summary>
    /// Represents an animatable game instance property.
    /// </summary>
    public interface IGameProperty : INamedObject, IAnimatableProperty
    {
        /// <summary>
        /// Gets a value indicating whether this property object has a local value assigned,
        /// or is using the default metadata value.
        /// </summary>
        bool HasLocalValue { get; }

        /// <summary>
        /// Gets the metadata for this property.
        /// </summary>
        IGamePropertyMetadata Metadata { get; }

        /// <summary>
        /// Gets a reference to the object which owns this property.
        /// </summary>
        GameObject Owner { get; }

        /// <summary>
        /// Gets or sets the current value of this property.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Parses a property value from a string, according to the type of this property.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        void Parse(string value);

        /// <summary>
        /// Resets the value of this property to the metadata's default.
        /// </summary>
        void Reset();

        /// <summary>
        /// Gets the value of this property as an animatable property.
        /// </summary>
        IAnimatableProperty AsAnimatable { get; }
    }
}
