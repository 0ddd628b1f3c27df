using System;

namespace QuaviBex.Animation
{
    /// <summary>
    /// A key frame pairs a time offset with a value.
    /// </summary>
    public class KeyFrame<T> : IKeyFrame<T>
    {
        /// <summary>
        /// Gets or sets the frame time.
        /// </summary>
        public TimeSpan Time { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyFrame{T}"/> class.
        /// </summary>
        public KeyFrame()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyFrame{T}"/> class.
        /// </summary>
        /// <param name="time">The frame time in seconds.</param>
        /// <param name="value">The value.</param>
        public KeyFrame(float time, T value)
        {
            // Time is given in seconds, e.g. 1.5 becomes one and a half seconds.
            this.Time = TimeSpan.FromSeconds(time);
            this.Value = value;
        }
    }
}
