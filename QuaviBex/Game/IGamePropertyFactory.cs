namespace QuaviBex.Game
{
    /// <summary>
    /// Creates game properties for game objects.
    /// </summary>
    public interface IGamePropertyFactory
    {
        /// <summary>
        /// Creates a new property owned by the given game object.
        /// </summary>
        /// <param name="owner">The object which owns the property.</param>
        /// <returns>The new property.</returns>
        IGameProperty CreateProperty(GameObject owner);
    }
}
