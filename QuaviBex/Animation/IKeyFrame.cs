using System;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Defines a key frame on a timeline.
    /// </summary>
    /// <typeparam name="T">Represents the value of the key frame.</typeparam>
    public interface IKeyFrame<T>
    {
        /// <summary>
        /// Gets or sets the time at which the value should be applied.
        /// </summary>
        TimeSpan Time { get; set; }

        /// <summary>
        /// Gets or sets the value of the frame.
        /// </summary>
        T Value { get; set; }
    }
}
