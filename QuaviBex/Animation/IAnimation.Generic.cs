using System;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Defines an animation. An animation changes a specified
    /// property over time. Unlike a timeline, it can only animate
    /// a single object.
    /// </summary>
    public interface IAnimation<T> : IAnimation
    {
        /// <summary>
        /// Output goes through ref result, so the caller supplies the storage.
        /// </summary>
        void GetValue(TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result);

        IAnimationValueTraits<T> Traits { get;  }
    }
}
