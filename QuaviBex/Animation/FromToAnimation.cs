/*
 * Animates between two fixed values over a set duration: the elapsed time is normalized against
 * Duration, optionally reshaped by an easing function, then handed to the subclass's traits for
 * interpolation.
 */
using System;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Animation.Easing;

namespace QuaviBex.Animation
{
    public abstract class FromToAnimation<T> : Animation<T>
    {
        private T from;
        private T to;

        public override TimeSpan TotalDuration
        {
            get
            {
                return Duration;
            }
        }

        public override void GetValue (TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result)
        {
            // Clamps the ratio to [0, 1], so 1.5 s of a 3 s animation gives 0.5 and any time past
            // the end holds at To.
            var timeNorm = (float) Math.Max (Math.Min (time.TotalSeconds / TotalDuration.TotalSeconds, 1.0), 0.0);
            if (EasingFunction != null)
                timeNorm = EasingFunction.Ease (timeNorm);

            // The default source and target arguments are ignored; only From and To are
            // interpolated.
            Traits.Interpolate (ref from, ref to, timeNorm, ref result);
        }

        public T From
        {
            get { return from; }
            set { from = value; }
        }

        public T To
        {
            get { return to; }
            set { to = value; }
        }

        [ContentSerializer (Optional = true)]
        public IEasingFunction EasingFunction
        {
            get;
            set;
        }

        public TimeSpan Duration
        {
            get;
            set;
        }

        protected FromToAnimation ()
        {
        }

        protected FromToAnimation (T from, T to, float duration, IEasingFunction easingFunction = null,
                                   EndBehavior endBehavior = EndBehavior.Remove)
        {
            From = from;
            To = to;
            // The duration argument is in seconds.
            Duration = TimeSpan.FromSeconds (duration);
            EasingFunction = easingFunction;
            EndBehavior = endBehavior;
        }

    }
}
