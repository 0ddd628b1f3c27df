/*
 * Maps a time measured from a timeline's start onto a playback state and a time to sample. Both
 * methods share the same limits: zero, TotalDuration inclusive, and beyond, where EndBehavior
 * chooses between stopping and holding the end. Example with a duration of 2 s: 2 s plays at 2 s,
 * and 3 s fills at 2 s, or stops under Remove.
 */
using System;

namespace QuaviBex.Animation
{
    internal class AnimationHelper
    {
        public static AnimationState GetState(ITimeline timeline, TimeSpan time)
        {
            if (time < TimeSpan.Zero)
            {
                return AnimationState.Delayed;
            }

            if (time <= timeline.TotalDuration)
            {
                return AnimationState.Playing;
            }

            if (timeline.EndBehavior == EndBehavior.Remove)
            {
                return AnimationState.Stopped;
            }

            return AnimationState.Filling;
        }

        public static TimeSpan? GetAnimationTime(ITimeline timeline, TimeSpan time)
        {
            if(time < TimeSpan.Zero)
            {
                return null;
            }

            if(time <= timeline.TotalDuration)
            {
                return time;
            }

            if(timeline.EndBehavior == EndBehavior.Remove)
            {
                return null;
            }

            return timeline.TotalDuration;
        }
    }
}
