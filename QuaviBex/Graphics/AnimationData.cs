/*
 * Frame-by-frame animation: an array of frames shown in order, each for FrameDuration seconds.
 * Frames are sampled by time through GetValue and can also be read by index or enumeration.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using QuaviBex.Animation;
using QuaviBex.Animation.Traits;
using QuaviBex.Game2D.Traits;

namespace QuaviBex.Graphics
{
    public class AnimationData : Animation<AnimationFrame>, IEnumerable<AnimationFrame>
    {
        readonly AnimationFrame[] frames;

        public override TimeSpan TotalDuration
        {
            get
            {
                // Example: 4 frames of 0.25 s give a total of 1 s.
                return TimeSpan.FromSeconds(frames.Length * FrameDuration);
            }
        }

        public override void GetValue(TimeSpan time, ref AnimationFrame defaultSource,
                                                     ref AnimationFrame defaultTarget, 
                                                     ref AnimationFrame result)
        {
            // A single frame is returned for any time. Negative times clamp to the first frame,
            // and times at or past the end give the last frame.
            if (frames.Length == 1)
            {
                result = frames[0];
                return;
            }
            else if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            else if (time >= TotalDuration)
            {
                result = frames[frames.Length - 1];
                return;
            }
            
            // The fraction of the total that has elapsed picks the frame: with 4 frames over 1 s,
            // 0.6 s gives 0.6 × 4 = 2.4, which floors to index 2. Min(1) caps the fraction so the
            // index cannot reach frames.Length.
            int picIndex = (int)Math.Floor(Math.Min(1, (float)time.Ticks / 
                                                       (float)TotalDuration.Ticks) * 
                                                        frames.Length);
            result = frames[picIndex];
        }

        public override IAnimationValueTraits<AnimationFrame> Traits
        {
            get { return Singleton<AnimationFrameTraits>.Instance; }
        }

        /// <summary>
        /// Stores the caller's array itself, so later changes to that array show through.
        /// </summary>
        internal AnimationData(AnimationFrame[] frames, float frameDuration)
        {
            this.frames = frames;
            this.FrameDuration = frameDuration;
        }

        public float FrameDuration
        {
            get;
            private set;
        }

        public AnimationFrame this[int idx]
        {
            get
            {
                return frames[idx];
            }
        }

        public IEnumerator<AnimationFrame> GetEnumerator()
        {
            return ((IEnumerable<AnimationFrame>)frames).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
