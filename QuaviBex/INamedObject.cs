namespace QuaviBex
{
    /// <summary>
    /// Defines an object with a name.
    /// </summary>
    public interface INamedObject
    {
        /// <summary>
        /// Read-only here; shared by animatable objects, coroutines and game properties.
        /// </summary>
        string Name { get; }
    }
}
