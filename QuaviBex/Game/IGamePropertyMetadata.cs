using QuaviBex.Animation;

namespace QuaviBex.Game
{
    /// <summary>
    /// Describes an animatable game object property.
    /// </summary>
    public interface IGamePropertyMetadata : INamedObject, IGamePropertyFactory
    {
        /// <summary>
        /// Gets or sets this property's category.
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// Gets the default value for this game property.
        /// </summary>
        object DefaultValue { get; }

        /// <summary>
        /// Gets or sets the human-readable friendly description for this game property.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// Gets this property's unique identifier.
        /// </summary>
        int Id { get; }
    }
}
