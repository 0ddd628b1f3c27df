using System.Collections.Generic;
using System.Linq;

namespace QuaviBex.Animation
{
    /// <summary>
    /// The running state of an IAnimation of T, bound to one property of T.
    /// </summary>
    public class AnimationInstance<T> : AnimationInstance
    {
        private readonly IAnimation<T> animation;
        private IAnimatableProperty<T> property;

        public AnimationInstance(IAnimation<T> animation)
            : base(animation)
        {
            this.animation = animation;
        }

        public override bool IsValid
        {
            get { return property != null; }
        }

        /// <summary>
        /// A property of another value type leaves the instance invalid.
        /// </summary>
        internal override void AssignSingleProperty(IAnimatableProperty property)
        {
            this.property = property as IAnimatableProperty<T>;
        }

        internal override void AssignSingleObject(IAnimatableObject animatableObject)
        {
            property = animatableObject.GetAnimatableProperty<T>(animation.TargetProperty);
        }

        internal override void GetAnimatedProperties(List<IAnimatableProperty> properties)
        {
            properties.Add(property);
        }

        /// <summary>
        /// Compose adds after previous, or at the end. SnapshotAndReplace captures the current
        /// value as the new start and Replace starts again from the base value; both remove the
        /// instances already in the chain.
        /// </summary>
        internal override void AddToCompositionChain(AnimationManager manager, AnimationTransitionMode transitionMode, AnimationInstance previous)
        {
            AnimationCompositionChain<T> chain = manager.GetCompositionChain(property, animation.Traits, true);

            if (transitionMode != AnimationTransitionMode.Compose)
            {
                if (transitionMode == AnimationTransitionMode.SnapshotAndReplace)
                    chain.Snapshot();
                else
                    chain.CleanupSnapshot();

                foreach (AnimationInstance instance in chain.ToArray<AnimationInstance>())
                    manager.RemoveAnimationInstance(instance);
            }

            chain.Insert(previous == null ? chain.Count : chain.IndexOf(previous) + 1, this);
            CompositionChain = chain;
            state = AnimationState.Playing;
        }

        /// <summary>
        /// Writes the value at Time into result, blended by Weight over defaultSource.
        /// </summary>
        protected internal virtual void GetCurrentValue(ref T defaultSource, ref T defaultTarget, ref T result)
        {
            float weight = Weight;

            if (weight == 1.0f)
            {
                animation.GetValue(Time, ref defaultSource, ref defaultTarget, ref result);
                return;
            }

            T value;
            animation.Traits.Create(ref defaultSource, out value);
            animation.GetValue(Time, ref defaultSource, ref defaultTarget, ref value);
            animation.Traits.Interpolate(ref defaultSource, ref value, weight, ref result);
            animation.Traits.Recycle(ref value);
        }
    }
}
