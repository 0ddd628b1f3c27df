/*
 * Samples skeletal poses from per-joint keyframe arrays. The public GetValue first checks the time
 * through GetAnimationTime, which applies the end behaviour. GetWrappedTime then applies the loop
 * behaviour. The private GetValue binary-searches each joint's keyframes and interpolates between
 * the two nearest frames, and joints without keyframes fall back to the skeleton's bind pose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Traits;
using QuaviBex.SkeletalAnimation.Events;


namespace QuaviBex.SkeletalAnimation
{
    class KeyFrameComparer<T> : Singleton<KeyFrameComparer<T>>, IComparer<KeyFrame<T>>
    {
        public int Compare(KeyFrame<T> x, KeyFrame<T> y)
        {
            // Keyframes are ordered by time alone, and Array.BinarySearch in GetValue relies on
            // this, so each joint's array must already be sorted by time.
            return x.Time.CompareTo(y.Time);
        }
    }

    class KeyFrame<T> : IKeyFrame<T>
    {
        public IEasingFunction EasingFunction { get; set; }
        public TimeSpan Time { get; set; }
        public T Value { get; set; }
    }

    public class SkeletonAnimation : Animation<SkeletonPose>, INamedObject
    {
        /// <summary>
        /// Indexed by joint, so it needs at least as many entries as the pose has local transforms;
        /// a null entry marks a joint with no keyframes.
        /// </summary>
        internal KeyFrame<JointTransform>[][] jointFrames;
        internal TimeSpan totalDuration;

        public IEvent[] Events { get; internal set; }
        public Vector2 MovementVector { get; internal set; }

        public override TimeSpan TotalDuration
        {
            get
            {
                // A looping animation reports an unbounded duration, so GetAnimationTime never
                // treats its time as past the end.
                if (!Loop)
                    return totalDuration;
                return TimeSpan.MaxValue;
            }
        }

        public TimeSpan Duration { get { return totalDuration; } }

        public override AnimationInstance CreateInstance() { return new SkeletonAnimationInstance(this); }

        public override TimeSpan? GetAnimationTime(TimeSpan time)
        {
            // For example, with a 2 s non-looping animation, 3 s gives 2 s under Freeze and null
            // under any other end behaviour.
            if (time < TimeSpan.Zero)
                return null;
            var duration = TotalDuration;
            if (time <= duration)
                return time;
            switch (EndBehavior)
            {
                case EndBehavior.Freeze:
                    return duration;
                default:
                    return null;
            }
        }
        public override void GetValue(TimeSpan time, ref SkeletonPose defaultSource,
            ref SkeletonPose defaultTarget, ref SkeletonPose result)
        {
            if (GetAnimationTime(time) == null)
            {
                // Outside the animation's time, the result becomes a copy of the default source;
                // the reference check skips copying a pose onto itself.
                if (result == defaultSource) return;
                Traits.Copy(ref defaultSource, ref result);
            }
            else
            {
                var wrappedTime = GetWrappedTime(time);
                GetValue(wrappedTime, result);
            }
        }

        internal TimeSpan GetWrappedTime(TimeSpan time)
        {
            var duration = totalDuration;
            var startPoint = TimeSpan.Zero;
            var runLength = duration - startPoint;

            // Constant clamps rather than wraps: 3 s into a 2 s clip samples 2 s, and earlier
            // times pass through unchanged.
            if (LoopBehavior == LoopBehavior.Constant && time > duration)
                return duration;

            if (LoopBehavior == LoopBehavior.Constant)
                return time;

            switch (LoopBehavior)
            {
                case LoopBehavior.Cycle:
                    // Cycle restarts from zero, so 5 s into a 2 s clip samples 1 s. With a
                    // zero-length clip, the long modulo throws DivideByZeroException.
                    return new TimeSpan((time.Ticks % (runLength.Ticks)));
                case LoopBehavior.Oscillate:
                    // Integer division gives the number of completed runs, and odd-numbered runs
                    // play backwards. For a 2 s clip, 3.5 s falls in run 1 and samples 2 − 1.5 =
                    // 0.5 s, while 4.5 s falls in run 2 and samples 0.5 s forwards.
                    if (Math.Floor((decimal)(time.Ticks / runLength.Ticks)) % 2 == 1)
                    {
                        time = runLength - new TimeSpan((time.Ticks % (runLength.Ticks)));
                    }
                    else
                    {
                        time = new TimeSpan((time.Ticks % (runLength.Ticks)));
                    }
                    return time;
                default:
                    return time;
            }
        }

        void GetValue(TimeSpan time, SkeletonPose result)
        {
            for (var i = 0; i < result.localTransforms.Length; i++)
            {
                if (jointFrames[i] == null)
                    result.localTransforms[i] = result.Skeleton.Joints.GetBindPoseLocalTransform(i);
                else
                {
                    JointTransform value;
                    var index = Array.BinarySearch(jointFrames[i], new KeyFrame<JointTransform> { Time = time },
                        Singleton<KeyFrameComparer<JointTransform>>.Instance);

                    if (index >= 0)
                        //Found exact time
                        value = jointFrames[i][index].Value;
                    else
                    {
                        // A negative search result is the bitwise complement of the insertion
                        // point, which is the index of the first keyframe later than time.
                        index = ~index;
                        // Times after the last keyframe hold its value and times before the first
                        // hold the first value; nothing is extrapolated.
                        if (index >= jointFrames[i].Length)
                            //End of the list
                            value = jointFrames[i][index - 1].Value;
                        else if (index == 0)
                            //Beginning of the list
                            value = jointFrames[i][0].Value;
                        else
                        {
                            //Lerping between two values
                            var outerFrame = jointFrames[i][index - 1];
                            var innerFrame = jointFrames[i][index];

                            // The fraction is the elapsed share of the gap between the two frames,
                            // eased by the later frame's easing function. For example, time 1.5 s
                            // between frames at 1 s and 3 s gives 0.25.
                            value = JointTransform.Lerp(outerFrame.Value, innerFrame.Value,
                               (float)((time - outerFrame.Time).TotalSeconds / (innerFrame.Time - outerFrame.Time).TotalSeconds),
                               innerFrame.EasingFunction);
                        }
                    }
                    result.localTransforms[i] = value;
                }
            }
        }

        public override IAnimationValueTraits<SkeletonPose> Traits
        {
            get { return Singleton<SkeletonPoseTraits>.Instance; }
        }

        public string Name { get; internal set; }
        public LoopBehavior LoopBehavior { get; internal set; }
        public bool Loop { get; internal set; }
    }
}
