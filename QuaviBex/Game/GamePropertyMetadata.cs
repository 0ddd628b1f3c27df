/*
 * Describes one typed game property by its id, name, category, description and default value, and
 * acts as the factory that creates that property for a game object.
 */
namespace QuaviBex.Game
{
    /// <summary>
    /// Represents a GameProperty for a specific type 'T'.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GamePropertyMetadata<T> : IGamePropertyMetadata, INamedObject, IGamePropertyFactory
    {
        public string Category
        {
            get;
            set;
        }

        /// <summary>
        /// Exposes the typed default to untyped callers, boxing value types.
        /// </summary>
        object IGamePropertyMetadata.DefaultValue
        {
            get { return DefaultValue; }
        }

        public string Description
        {
            get;
            set;
        }

        public int Id
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        public T DefaultValue
        {
            get;
            set;
        }

        /// <summary>
        /// Id and name are set once here and cannot be changed afterward.
        /// </summary>
        internal GamePropertyMetadata (int id, string name)
        {
            Id = id;
            Name = name;
        }

        /// <summary>
        /// Each call creates a new property bound to the given owner and to this metadata.
        /// </summary>
        public IGameProperty CreateProperty (GameObject owner)
        {
            return new GameProperty<T> (owner, this);
        }
    }
}
