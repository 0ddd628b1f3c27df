using System;
using System.Collections.Generic;

namespace QuaviBex.Animation
{
    /// <summary>
    /// The running state of a timeline: its own time, speed, weight and play state, and the
    /// composition chain it is in. Speed and weight are animatable properties themselves.
    /// </summary>
    public abstract class AnimationInstance
    {
        /// <summary>
        /// Stopped until the instance joins a chain. RemoveMe once its timeline reports Stopped,
        /// until the manager removes it; then Removed.
        /// </summary>
        public enum AnimationState
        {
            Stopped,
            Playing,
            Paused,
            RemoveMe,
            Removed
        }

        protected AnimationState state;

        public event EventHandler<AnimationFinishedEventArgs> AnimationFinished;

        protected AnimationInstance(ITimeline animation)
        {
            Animation = animation;
            AnimatableSpeed = new AnimationProperty<float>(1f);
            AnimatableWeight = new AnimationProperty<float>(1f);
        }

        public ITimeline Animation { get; private set; }

        public AnimationInstance Parent { get; internal set; }

        internal IAnimationCompositionChain CompositionChain { get; set; }

        public AnimationState State
        {
            get { return state; }
        }

        /// <summary>
        /// Time since the start, advanced by the elapsed game time scaled by Speed.
        /// </summary>
        public TimeSpan Time { get; set; }

        public AnimationProperty<float> AnimatableSpeed { get; private set; }

        public AnimationProperty<float> AnimatableWeight { get; private set; }

        public float Speed
        {
            get { return AnimatableSpeed.Value; }
            set { AnimatableSpeed.Value = value; }
        }

        /// <summary>
        /// How much of this instance's value is blended over what the chain composed before it.
        /// </summary>
        public float Weight
        {
            get { return AnimatableWeight.Value; }
            set { AnimatableWeight.Value = value; }
        }

        public bool IsPaused
        {
            get { return state == AnimationState.Paused; }
            set
            {
                if (value)
                    Pause();
                else
                    Resume();
            }
        }

        /// <summary>
        /// A paused instance keeps its time, so it goes on showing the value at that time.
        /// </summary>
        public void Pause()
        {
            if (state == AnimationState.Playing)
                state = AnimationState.Paused;
        }

        public void Resume()
        {
            if (state == AnimationState.Paused)
                state = AnimationState.Playing;
        }

        /// <summary>
        /// False while the instance has no property to animate.
        /// </summary>
        public abstract bool IsValid { get; }

        public AnimationInstance GetRoot()
        {
            return Parent == null ? this : Parent.GetRoot();
        }

        /// <summary>
        /// Only a playing instance advances. Once its timeline is Stopped (past the end with
        /// EndBehavior.Remove) it asks the manager to remove it; a frozen one plays on, holding.
        /// </summary>
        internal void AdvanceTime(TimeSpan elapsed)
        {
            if (state != AnimationState.Playing)
                return;

            Time += TimeSpan.FromTicks((long)(elapsed.Ticks * (double)Speed));

            if (Animation.GetState(Time) == QuaviBex.Animation.AnimationState.Stopped)
                state = AnimationState.RemoveMe;
        }

        internal void OnAnimationFinished()
        {
            var handler = AnimationFinished;
            if (handler != null)
                handler(this, new AnimationFinishedEventArgs(this));
        }

        internal abstract void AssignSingleProperty(IAnimatableProperty property);

        /// <summary>
        /// Targets the object's property named by the animation's TargetProperty.
        /// </summary>
        internal abstract void AssignSingleObject(IAnimatableObject animatableObject);

        internal abstract void GetAnimatedProperties(List<IAnimatableProperty> properties);

        internal abstract void AddToCompositionChain(AnimationManager manager, AnimationTransitionMode transitionMode, AnimationInstance previous);

        internal void RemoveFromCompositionChain(AnimationManager manager)
        {
            if (CompositionChain != null)
                CompositionChain.Remove(this);

            state = AnimationState.Removed;
        }
    }
}
