using System;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Base for animations of T; subclasses supply TotalDuration, the Traits that combine values,
    /// and GetValue.
    /// </summary>
    public abstract class Animation<T> : IAnimation<T>, IAnimation, ITimeline
    {
        private EndBehavior endBehavior;

        public abstract TimeSpan TotalDuration
        {
            get;
        }

        /// <summary>
        /// Writes the value at time into result; an implementation may fall back on defaultSource
        /// when it has no values of its own.
        /// </summary>
        public abstract void GetValue (TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result);

        public abstract QuaviBex.Animation.Traits.IAnimationValueTraits<T> Traits
        {
            get;
        }

        /// <summary>
        /// How the animation behaves when it's progress is complete.
        /// </summary>
        [ContentSerializer (Optional = true)]
        public EndBehavior EndBehavior
        {
            // Optional in content; when absent it keeps the enum's zero value.
            get { return endBehavior; }
            set { endBehavior = value; }
        }

        /// <summary>
        /// Creates an instance of the Animation.
        /// </summary>
        public virtual AnimationInstance CreateInstance ()
        {
            // Each call makes a new instance bound to this animation.
            return new AnimationInstance<T> (this);
        }

        /// <summary>
        /// Adjusts a percentage-based time for this animation into a time depending on Duration.
        /// </summary>
        public virtual TimeSpan? GetAnimationTime (TimeSpan time)
        {
            return AnimationHelper.GetAnimationTime (this, time);
        }

        /// <summary>
        /// Gets the state of the animation depending on the current time.
        /// </summary>
        public virtual AnimationState GetState (TimeSpan time)
        {
            return AnimationHelper.GetState (this, time);
        }

        /// <summary>
        /// Optional in content, so TargetObject and TargetProperty can be null.
        /// </summary>
        [ContentSerializer (Optional = true)]
        public string TargetObject
        {
            get;
            set;
        }

        [ContentSerializer (Optional = true)]
        public string TargetProperty
        {
            get;
            set;
        }
    }
}
