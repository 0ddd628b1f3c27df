using System;
using System.Collections.Generic;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Object that can have its property animated.
    /// </summary>
    public interface IAnimatableObject : INamedObject
    {
        /// <summary>
        /// Returns an enumeration of the object's properties
        /// which can be animated.
        /// </summary>
        /// <returns>An IEnumerable of animatable properties.</returns>
        IEnumerable<IAnimatableProperty> GetAnimatableProperties();

        /// <summary>
        /// Returns the animatable property given its name.
        /// </summary>
        /// <typeparam name="T">The data type of the property's value.</typeparam>
        /// <param name="name">The name of the property to return.</param>
        /// <returns>An IAnimatableProperty.</returns>
        IAnimatableProperty<T> GetAnimatableProperty<T>(string name);
    }
}
