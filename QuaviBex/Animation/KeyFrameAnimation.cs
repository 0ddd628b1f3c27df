/*
 * Evaluates a value from a list of timed key frames, stepping or interpolating between the two
 * frames around the requested time. Frames must be in ascending time order, because TotalDuration
 * reads the last frame and FindFrame binary-searches the list.
 */
using System;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Animation
{
    public abstract class KeyFrameAnimation<T> : Animation<T>
    {
        private KeyFrameCollection<T> keyFrames;

        [ContentSerializer (Optional = false, AllowNull = false)]
        public KeyFrameCollection<T> KeyFrames
        {
            get { return keyFrames; }
            private set { keyFrames = value; }
        }

        [ContentSerializer (Optional = true)]
        public bool EnableInterpolation
        {
            get;
            set;
        }

        public override TimeSpan TotalDuration
        {
            get
            {
                if (KeyFrames.Count == 0)
                    return TimeSpan.Zero;

                return KeyFrames [KeyFrames.Count - 1].Time;
            }
        }

        public override void GetValue (TimeSpan time, ref T defaultSource, ref T defaultTarget, ref T result)
        {
            int count = KeyFrames.Count;
            // With no frames there is nothing to sample, so the caller's default source is
            // returned.
            if (count == 0)
            {
                result = defaultSource;
                return;
            }

            IKeyFrame<T> first = KeyFrames [0];
            IKeyFrame<T> last = KeyFrames [count - 1];

            if (count == 1)
            {
                result = first.Value;
                return;
            }

            // Clamping keeps time within the frames, so FindFrame never returns -1 and never
            // searches past the end.
            if (time < first.Time)
            {
                time = first.Time;
            }
            else if (time > last.Time)
            {
                time = last.Time;
            }

            int idx = FindFrame (time);
            // Without interpolation the value steps; at the last frame there is no following frame
            // to blend toward.
            if (!EnableInterpolation || idx == count - 1)
            {
                result = KeyFrames [idx].Value;
                return;
            }

            IKeyFrame<T> frame1 = KeyFrames [idx];
            IKeyFrame<T> frame2 = KeyFrames [idx + 1];

            TimeSpan position1 = frame1.Time;
            TimeSpan position2 = frame2.Time;
            TimeSpan range = position2 - position1;

            // Frames at 1 s and 3 s sampled at 2 s give t = 0.5; two frames with the same time
            // give 0 rather than dividing by zero.
            float t = range > TimeSpan.Zero
                          ? (float) (time.Ticks - position1.Ticks)/(float) range.Ticks
                          : 0f;

            T value1 = frame1.Value;
            T value2 = frame2.Value;

            this.Traits.Interpolate (ref value1, ref value2, t, ref result);
        }

        /// <summary>
        /// Returns the index of the frame whose time matches, or else the last frame before the
        /// time.
        /// </summary>
        private int FindFrame (TimeSpan time)
        {
            var collection = KeyFrames;
            int count = collection.Count;

            int first = 0, last = count - 1;

            while (first <= last)
            {
                // http://googleresearch.blogspot.com/2006/06/extra-extra-read-all-about-it-nearly.html
                int mid = first + ((last - first) >> 1);
                TimeSpan diff = collection [mid].Time - time;

                if (diff == TimeSpan.Zero)
                {
                    return mid;
                }
                else if (diff < TimeSpan.Zero)
                {
                    first = mid + 1;
                }
                else
                {
                    last = mid - 1;
                }
            }

            // When no frame matches exactly, first ends one past the last earlier frame; frames at
            // 0, 1 and 3 s with time 2 s give first 2 and a result of 1.
            return first - 1;
        }

        public KeyFrameAnimation ()
        {
            KeyFrames = new KeyFrameCollection<T> ();
            // Interpolation starts enabled, and the collection starts empty.
            EnableInterpolation = true;
        }
    }
}
