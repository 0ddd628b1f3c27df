/*
 * Presents another animation played backwards: timing, end behavior, targets and traits are read
 * from the wrapped animation, while sampling maps each time onto its mirror point. Instances and
 * state are computed against this wrapper, so everything that plays it goes through the reversed
 * GetValue.
 */
using System;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    internal class ReverseAnimation<T> : IAnimation<T>
    {
        /// <summary>
        /// The animation being reversed; the constructor stores it without a null check.
        /// </summary>
        IAnimation<T> animation;

        public ReverseAnimation(IAnimation<T> other)
        {
            animation = other;
        }

        #region IAnimation<T> Members

        public TimeSpan TotalDuration
        {
            get
            {
                return animation.TotalDuration;
            }
        }

        public EndBehavior EndBehavior
        {
            get
            {
                return animation.EndBehavior;
            }
        }

        #endregion

        #region IAnimationCore Members

        public AnimationInstance CreateInstance()
        {
            // The instance is bound to this wrapper, so it samples through the reversing GetValue.
            return new AnimationInstance<T>(this);
        }

        /// <summary>
        /// Passes this wrapper, not the wrapped animation, to the helper.
        /// </summary>
        public TimeSpan? GetAnimationTime(TimeSpan time)
        {
            return AnimationHelper.GetAnimationTime(this, time);
        }

        public AnimationState GetState(TimeSpan time)
        {
            return AnimationHelper.GetState(this, time);
        }

        #endregion

        #region ITimeline Members

        public string TargetObject
        {
            get
            {
                return animation.TargetObject;
            }
        }

        public string TargetProperty
        {
            get
            {
                return animation.TargetProperty;
            }
        }

        #endregion

        #region ITimeline<T> Members

        /// <summary>
        /// Samples the wrapped animation at TotalDuration minus time: with a 2 second duration,
        /// time 0.5 seconds reads the value at 1.5 seconds, and time 0 reads its final value.
        /// </summary>
        public void GetValue(TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result)
        {
            animation.GetValue(TotalDuration - time, ref defaultSource, ref defaultTarget, ref result);
        }

        #endregion

        #region ITimeline<T> Members


        public IAnimationValueTraits<T> Traits
        {
            get
            {
                return animation.Traits;
            }
        }

        #endregion
    }
}
