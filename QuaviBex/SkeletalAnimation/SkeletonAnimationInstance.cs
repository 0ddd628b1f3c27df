using System;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Animation;
using QuaviBex.Animation.Traits;
using QuaviBex.SkeletalAnimation.Events;

namespace QuaviBex.SkeletalAnimation
{
    class SkeletonAnimationInstance : AnimationInstance<SkeletonPose>
    {
        private TimeSpan lastEvaluationTime;

        #region Properties

        public SkeletonAnimation Animation
        {
            get { return (SkeletonAnimation)base.Animation; }
        }
        
        #endregion

        #region Constructor

        public SkeletonAnimationInstance(SkeletonAnimation animation) : base(animation)
        {
        }
        
        #endregion

        #region Methods

        protected internal override void GetCurrentValue(ref SkeletonPose defaultSource, ref SkeletonPose defaultTarget, ref SkeletonPose result)
        {
            IAnimationValueTraits<SkeletonPose> traits = Animation.Traits;

            // A stopped or paused instance outputs the default source unchanged and does not
            // advance its event time.
            if (state == AnimationState.Stopped || state == AnimationState.Paused)
            {
                traits.Copy(ref defaultSource, ref result);
                return;
            }

            // The previous time is stored before any early return, so a zero-weight frame still
            // advances the event window.
            TimeSpan lastTime = lastEvaluationTime;
            TimeSpan now = Time;
            lastEvaluationTime = now;

            float weight = Weight;

            if (weight == 0.0f)
            {
                traits.Copy(ref defaultSource, ref result);
                return;
            }

            // Both ends are wrapped into the animation's duration; a decrease from last to now is
            // read as a wrap. An oscillating animation's backward passes are held at the end, so
            // their frames raise nothing and the end event comes once as each pass ends.
            Func<TimeSpan, bool> backward = t => Animation.LoopBehavior == LoopBehavior.Oscillate && t.Ticks / Animation.Duration.Ticks % 2 == 1;
            Func<TimeSpan, TimeSpan> wrap = t => backward(t) ? Animation.Duration : Animation.GetWrappedTime(t);
            var events = (backward(lastTime) && backward(now) ? new IEvent[0] : FindEvents(wrap(lastTime), wrap(now))).Select(e => new KeyValuePair<AnimationInstance<SkeletonPose>, IEvent>(this, e)).ToArray();

            // At full weight the animation writes straight into the result, skipping the temporary
            // pose.
            if (weight == 1.0f)
            {
                Animation.GetValue(Time, ref defaultSource, ref defaultTarget, ref result);
                result.TriggerEvents.AddRange(events);
                return;
            }

            SkeletonPose source;
            // Partial weights evaluate into a temporary pose, then blend it with the default
            // source. For example, weight 0.25 keeps three quarters of the default.
            traits.Create(ref defaultSource, out source);

            Animation.GetValue(Time, ref defaultSource, ref defaultTarget, ref source);
            source.TriggerEvents.AddRange(events);

            traits.Interpolate(ref defaultSource, ref source, weight, ref result);

            // The temporary pose is returned to the traits after blending and must not be used
            // afterwards.
            traits.Recycle(ref source);
        }

        // To handle wraparound and out-of-order time indices, we use a state machine approach.

        // The state of this approach is composed of the last wrapped time index and the index to the last found event.
        // Each time we evaluate, we assume that the time is always greater than the last wrapped time index. If it is
        // not, we make the assumption that the time has wrapped.

        // FindEvents uses the last wrapped time index to determine if time has wrapped. When time has wrapped, the state
        // is reset so that all events are considered from the beginning of the animation.

        // When time has not wrapped, FindEvents returns a list of events bound by the two time indexes and returns them.
        // Each event is then triggered by each instance of the animation
        private IEvent[] FindEvents(TimeSpan lastTime, TimeSpan now)
        {
            // Wraparound
            if (lastTime > now)
            {
                // On a wrap, first collects the events from the last time to the end, then resets
                // the cursor to the start.
                IEvent[] endEvents = FindEvents(lastTime, Animation.Duration);
                eventIndex = 0;

                // If the tail alone already holds at least as many events as the animation has,
                // the start is not scanned again.
                if (endEvents.Count(ev => !(ev is EndEvent)) >= Animation.Events.Length) return endEvents;
                return endEvents.Concat(FindEvents(TimeSpan.Zero, now)).ToArray();
            }

            var e = new List<IEvent>();
            // Events are assumed sorted by time; the cursor only moves forward until a wrap resets
            // it.
            while (eventIndex < Animation.Events.Length && Animation.Events[eventIndex].Time <= now)
            {
                IEvent ev = Animation.Events[eventIndex];
                // Events before the last time are passed over without being raised.
                if (ev.Time >= lastTime) e.Add(ev);
                eventIndex++;
            }

            // An end event is added whenever the window reaches the duration, so every completed
            // loop reports its end.
            if (now >= Animation.Duration)
            {
                e.Add(new EndEvent(Animation.Duration));
            }

            return e.ToArray();
        }

        private int eventIndex;

        #endregion
    }
}
