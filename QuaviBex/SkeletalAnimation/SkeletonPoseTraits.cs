namespace QuaviBex.SkeletalAnimation
{
    using Animation;
    using Animation.Traits;

    /// <summary>
    /// Defines functionality for manipulating <see cref="SkeletonPose"/> values.
    /// </summary>
    internal class SkeletonPoseTraits : Singleton<SkeletonPoseTraits>, IAnimationValueTraits<SkeletonPose>
    {
        /// <summary>
        /// A pose holds joint transforms and pending events that have no defined sum, so additive
        /// blending is refused.
        /// </summary>
        public void Add(ref SkeletonPose a, ref SkeletonPose b, ref SkeletonPose result)
        {
            // SkeletonPose cannot be added, it can only be copied.
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// The loop is bounded by result's joint count, so from and to must have at least as many
        /// entries. Each joint is lerped without easing.
        /// </summary>
        public void Interpolate(ref SkeletonPose from, ref SkeletonPose to, float time, ref SkeletonPose result)
        {
            // Interpolate the joint transforms.
            for (var i = 0; i < result.localTransforms.Length; ++i)
            {
                result.localTransforms[i] = JointTransform.Lerp(from.localTransforms[i], to.localTransforms[i], time, null);
            }

            // Events from the 'from' must be triggered when 'from' became part of the result.
            if (time < 1.0f && from != result)
            {
                // This is skipped when from is result itself, which would otherwise append the
                // list to itself. At time 0 only from's events are kept, at time 1 only to's, and
                // anywhere between both.
                result.TriggerEvents.AddRange(from.TriggerEvents);
            }

            // Events from the 'to' must be triggered when 'to' became part of the result.
            if (time > 0.0f && to != result)
            {
                result.TriggerEvents.AddRange(to.TriggerEvents);
            }
        }

        public void Create(ref SkeletonPose reference, out SkeletonPose value)
        {
            value = new SkeletonPose(reference.Skeleton);
        }

        /// <summary>
        /// Copies as many transforms as target holds, so source must have at least that many.
        /// </summary>
        public void Copy(ref SkeletonPose source, ref SkeletonPose target)
        {
            // Copy the joint transforms, all of them.
            System.Array.Copy(
                source.localTransforms, 0,
                target.localTransforms, 0,
                target.localTransforms.Length);

            // Accumulate events in the target, don't discard previously accumulated events.
            target.TriggerEvents.AddRange(source.TriggerEvents);
        }

        public void SetIdentity(ref SkeletonPose identity)
        {
            // Set the joint transforms to their bind pose values.
            for (int i = 0; i < identity.localTransforms.Length; ++i)
            {
                identity.localTransforms[i] = identity.Skeleton.Joints.GetBindPoseLocalTransform(i);
            }

            // Invalidate the pose (so directly after applying this identity the joint locals are recalculated.)
            identity.Invalidate();

            // Remove any accumulated events.
            identity.TriggerEvents.Clear();
        }

        /// <summary>
        /// Does nothing. Currently poses are not pooled.
        /// </summary>
        public void Recycle(ref SkeletonPose value)
        {
        }

        public void Set(ref SkeletonPose value, IAnimatableProperty<SkeletonPose> property)
        {
            // If the property doesn't have an animation value, create one.
            SkeletonPose propertyValue = property.AnimationValue;
            // A property with neither an animation value nor a base value cannot be animated, and
            // raises ArgumentException.
            if (propertyValue == null)
            {
                if (!property.HasBaseValue)
                {
                    throw new System.ArgumentException();
                }

                Create(ref value, out propertyValue);
                property.AnimationValue = propertyValue;
            }

            // Set the value.
            if (propertyValue != null)
            {
                System.Array.Copy(
                    value.localTransforms, 0,
                    propertyValue.localTransforms, 0,
                    value.localTransforms.Length);
            }

            // If the property didn't have an animation value, a new one was created. Copy the events
            // for further processing.
            if (propertyValue != value)
            {
                // The events are moved rather than copied. Clearing the source keeps them from
                // firing twice if value is passed in again.
                propertyValue.TriggerEvents.AddRange(value.TriggerEvents);

                // Remove the events from the source.
                value.TriggerEvents.Clear();
            }

            // Invalidate the pose (force recalculation of the joint locals).
            propertyValue.Invalidate();

            // Trigger any pending events, discards the accumulated events of the pose.
            propertyValue.TriggerPendingEvents();
        }

        /// <summary>
        /// Only properties with a base value have their animation value removed; all others are
        /// left as they are.
        /// </summary>
        public void Reset(IAnimatableProperty<SkeletonPose> property)
        {
            if (property.HasBaseValue)
            {
                // Get the animation value.
                SkeletonPose value = property.AnimationValue;

                // Recycle the value.
                Recycle(ref value);

                // Remove the animation value.
                property.AnimationValue = null;
            }
        }
    }
}
