using Microsoft.Xna.Framework;
using System.Linq;

namespace QuaviBex.Animation.Traits
{
    /// <summary>
    /// Arithmetic and storage for one animated value type T. Results come back through ref or out
    /// parameters, so the caller supplies the storage. Only values produced by this instance's
    /// Create belong in Recycle. SetIdentity writes the zero value, which Add leaves unchanged. Set
    /// writes a property's animated value, and Reset restores it to its default.
    /// </summary>
    public interface IAnimationValueTraits<T>
    {
        /// <summary>
        /// Adds two values together.
        /// </summary>
        /// <param name="a">A.</param>
        /// <param name="b">B.</param>
        /// <param name="result">Result.</param>
        void Add(ref T a, ref T b, ref T result);

        /// <summary>
        /// Interpolates between two values based on a time value.
        /// </summary>
        /// <param name="from">Basis from.</param>
        /// <param name="to">Basis to.</param>
        /// <param name="time">Time alpha.</param>
        /// <param name="result">Result.</param>
        void Interpolate(ref T from, ref T to, float time, ref T result);

        /// <summary>
        /// Creates a clone of a template value.
        /// </summary>
        /// <param name="reference">A template value.</param>
        /// <param name="value">The new value.</param>
        void Create(ref T reference, out T value);

        /// <summary>
        /// Copies one value to another.
        /// </summary>
        /// <param name="source">Source value.</param>
        /// <param name="target">Destination value.</param>
        void Copy(ref T source, ref T target);

        /// <summary>
        /// Changes a value to its zero/identity-value.
        /// </summary>
        /// <param name="identity">Value to change to identity.</param>
        void SetIdentity(ref T identity);

        /// <summary>
        /// Returns a value which was created by this instance.
        /// </summary>
        /// <param name="value">Instance to recycle.</param>
        void Recycle(ref T value);

        /// <summary>
        /// Sets the animated value of a property.
        /// </summary>
        /// <param name="value">The animated value.</param>
        /// <param name="property">The property to set.</param>
        void Set(ref T value, IAnimatableProperty<T> property);

        /// <summary>
        /// Resets the animated value of a property to its default.
        /// </summary>
        /// <param name="property">The property to reset.</param>
        void Reset(IAnimatableProperty<T> property);
    }
}
