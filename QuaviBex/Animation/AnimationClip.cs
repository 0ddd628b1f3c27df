/*
 * Plays an inner IAnimation<T> as a clip. The clip's time is shifted by Delay and clamped to
 * Duration, or to the inner animation's own length when Duration is null. It is then mapped onto
 * the inner timeline by LoopBehavior before the inner animation is sampled. GetAnimationTime does
 * the shift and clamp, GetValue uses it to choose between the default source and GetValueCore, and
 * GetState reports the same ranges as states. Value copying goes through the inner animation's
 * Traits.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Animation
{
    public class AnimationClip<T> : Animation<T>
    {
        /// <summary>
        /// Every public constructor chains here, so a clip starts with Constant looping, no delay
        /// and a null Duration.
        /// </summary>
        private AnimationClip() : base()
        {
            LoopBehavior = LoopBehavior.Constant;
            Delay = TimeSpan.Zero;
        }

        public AnimationClip(IAnimation<T> animation)
            : this()
        {
            Animation = animation;
        }

        public AnimationClip(IAnimation<T> animation, LoopBehavior loopBehavior)
            : this(animation)
        {
            Animation = animation;
            LoopBehavior = loopBehavior;

            // Constant clips end when the inner animation ends, while looping clips get
            // TimeSpan.MaxValue so they keep running; the three-argument constructor then
            // overrides this with its own duration.
            if (loopBehavior == LoopBehavior.Constant)
                Duration = animation.TotalDuration;
            else
                Duration = TimeSpan.MaxValue;
        }

        public AnimationClip(IAnimation<T> animation, LoopBehavior loopBehavior, TimeSpan duration)
            : this(animation, loopBehavior)
        {
            Duration = duration;
        }

        [ContentSerializer(AllowNull = false, Optional = false)]
        public IAnimation<T> Animation { get; private set; }

        [ContentSerializer(Optional = true)]
        public TimeSpan Delay { get; set; }

        public TimeSpan? Duration { get; set; }

        [ContentSerializer(Optional = true)]
        public LoopBehavior LoopBehavior { get; set; }

        /// <summary>
        /// A null Duration reports MaxValue here, while GetAnimationTime and GetState fall back to
        /// the inner animation's TotalDuration instead.
        /// </summary>
        public override TimeSpan TotalDuration => Duration ?? TimeSpan.MaxValue;

        public override TimeSpan? GetAnimationTime(TimeSpan time)
        {
            // Example: with Delay 1s and Duration 3s, time 5s becomes 4s, which is clamped to 3s;
            // time 0.5s becomes -0.5s and returns null.
            time -= Delay;

            if (time < TimeSpan.Zero)
                return null;

            TimeSpan duration = Duration ?? Animation.TotalDuration;

            if (time > duration)
                return duration;

            return time;
        }

        public override void GetValue(TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result)
        {
            TimeSpan? animationTime = GetAnimationTime(time);

            if (animationTime == null)
            {
                // Before the delay ends the result is the unanimated default source.
                Traits.Copy(ref defaultSource, ref result);
            }
            else
            {
                time = (TimeSpan)animationTime;

                if (time < TimeSpan.Zero)
                {
                    Traits.Copy(ref defaultSource, ref result);
                }
                else
                {
                    GetValueCore(time, ref defaultSource, ref defaultTarget, ref result);
                }
            }
        }

        private void GetValueCore(TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result)
        {
            TimeSpan animationTotalDuration = Animation.TotalDuration;
            TimeSpan animationDuration = animationTotalDuration - TimeSpan.Zero;

            if (LoopBehavior == LoopBehavior.Constant && time > animationTotalDuration)
            {
                // If the time exceeds the duration, just return the last value
                Animation.GetValue(animationTotalDuration, ref defaultSource, ref defaultTarget, ref result);
            }
            else if (LoopBehavior == LoopBehavior.Constant)
            {
                Animation.GetValue(time, ref defaultSource, ref defaultTarget, ref result);
            }
            else if (LoopBehavior == LoopBehavior.Cycle)
            {
                // Example: with an inner length of 2s, time 5s maps to 5 mod 2 = 1s.
                Animation.GetValue(new TimeSpan(time.Ticks % animationDuration.Ticks), ref defaultSource, ref defaultTarget, ref result);
            }
            else if (LoopBehavior == LoopBehavior.Oscillate)
            {
                // Even periods play forward and odd periods play backward; the tick division is
                // already integral. Example with length 2s: 5s is period 2 (even) and maps to 1s,
                // while 3.5s is period 1 (odd) and maps to 2 - 1.5 = 0.5s.
                if ((Math.Floor((decimal) (time.Ticks / animationDuration.Ticks)) % 2) == 1)
                    time = animationDuration - new TimeSpan(time.Ticks % animationDuration.Ticks);
                else
                    time = new TimeSpan(time.Ticks % animationDuration.Ticks);

                Animation.GetValue(time, ref defaultSource, ref defaultTarget, ref result);
            }
        }

        public override AnimationState GetState(TimeSpan time)
        {
            time -= Delay;

            if (time < TimeSpan.Zero)
                return AnimationState.Delayed;

            TimeSpan duration = Duration ?? Animation.TotalDuration;

            if (time <= duration)
                return AnimationState.Playing;

            // Past the end, EndBehavior.Remove stops the clip; any other end behavior holds the
            // final value as Filling.
            return EndBehavior == EndBehavior.Remove ? AnimationState.Stopped : AnimationState.Filling;
        }

        public override QuaviBex.Animation.Traits.IAnimationValueTraits<T> Traits => Animation.Traits;
    }
}
