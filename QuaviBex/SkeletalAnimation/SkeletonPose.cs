using System;
using System.Collections.Generic;
using Bone = QuaviBex.SkeletalAnimation.JointTransform;
using System.Linq;
using QuaviBex.Animation;
using QuaviBex.Extensions;
using Microsoft.Xna.Framework;

namespace QuaviBex.SkeletalAnimation
{
    /// <summary>
    /// A pose for a skeleton.
    /// </summary>
    public class SkeletonPose : IAnimatableProperty<SkeletonPose>, INamedObject
    {
        #region Fields and Properties
        
        /// <summary>
        /// Gets the skeleton defining this pose.
        /// </summary>
        public Skeleton Skeleton { get; private set; }

        /// <summary>
        /// Indexed by joint; the array length always equals the skeleton's joint count, fixed at
        /// construction.
        /// </summary>
        internal readonly Bone[] localTransforms;
        private readonly SrtTransform[] worldTransforms;
        /// <summary>
        /// Cleared by Invalidate; world transforms are recomputed lazily on the next read.
        /// </summary>
        private bool worldTransformsValid;
        
        #endregion

        /// <summary>
        /// Occurs when an event is triggered by an animation.
        /// </summary>
        public event EventHandler<TriggerEventArgs> EventTriggered;

        /// <summary>
        /// Occurs when the pose is modified and synchronized.
        /// </summary>
        public event EventHandler Updated;

        private readonly List<KeyValuePair<AnimationInstance<SkeletonPose>, Events.IEvent>> triggerEvents = new List<KeyValuePair<AnimationInstance<SkeletonPose>, Events.IEvent>>();

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonPose"/> class.
        /// </summary>
        /// <param name="skeleton">The skeleton on which the pose is based.</param>
        /// <exception cref="System.ArgumentNullException"><paramref name="skeleton"/> is <c>null</c>.</exception>
        public SkeletonPose(Skeleton skeleton)
        {
            if (skeleton == null) throw new ArgumentNullException("skeleton");

            Skeleton = skeleton;
            Name = skeleton.Name;
            localTransforms = new Bone[skeleton.Joints.Count];
            worldTransforms = new SrtTransform[skeleton.Joints.Count];

            // Every joint starts at its bind pose, so a fresh pose reads the same as the
            // unanimated skeleton.
            for (int i = 0; i < localTransforms.Length; i++) localTransforms[i] = Skeleton.Joints.GetBindPoseLocalTransform(i);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the local transform of the joint at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the joint.</param>
        /// <returns>The joint transform.</returns>
        public JointTransform GetLocalTransform(int index)
        {
            return localTransforms[index];
        }

        /// <summary>
        /// Gets the world transform of the joint at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the joint.</param>
        /// <returns>The joint transform.</returns>
        public SrtTransform GetWorldTransform(int index)
        {
            ValidateWorldTransforms();
            return worldTransforms[index];
        }

        private void ValidateWorldTransforms()
        {
            if (!worldTransformsValid)
            {
                // A single forward pass only works if every parent's index is lower than its
                // children's, so the parent's world transform is already computed when the child
                // reads it.
                for (int i = 0; i < worldTransforms.Length; i++)
                {
                    int parentIndex = Skeleton.Joints.GetParent(i);
                    // A negative parent index marks a root joint, whose world transform is its
                    // local transform.
                    if (parentIndex < 0)
                    {
                        worldTransforms[i] = localTransforms[i].ToSrtTransform();
                    }
                    else
                    {
                        // The local transform goes on the left, so the child is transformed first
                        // and then carried into the parent's world space.
                        worldTransforms[i] = localTransforms[i].ToSrtTransform() * worldTransforms[parentIndex];
                    }
                }

                worldTransformsValid = true;
            }
        }
        
        #endregion

        #region IAnimatableProperty<SkeletonPose> Members

        public SkeletonPose BaseValue
        {
            get { return this; }
        }

        /// <summary>
        /// The setter is empty because animations write into this same instance; the getter returns
        /// it.
        /// </summary>
        public SkeletonPose AnimationValue
        {
            get { return this; }
            set { }
        }

        object IAnimatableProperty.BaseValue
        {
            get { return this; }
        }

        public bool HasBaseValue
        {
            get { return hasBaseValue; }
        }

        object IAnimatableProperty.AnimationValue
        {
            get { return this; }
        }

        private bool hasBaseValue;
        private bool isAnimated;
        
        public bool IsAnimated
        {
            get { return this.isAnimated; }
            // Setting this to either value also marks the pose as having a base value.
            set
            {
                this.isAnimated = value;
                this.hasBaseValue = true;
            }
        }
        
        #endregion

        #region INamedObject Members

        public string Name { get; set; }

        #endregion

        #region Events

        internal List<KeyValuePair<AnimationInstance<SkeletonPose>, Events.IEvent>> TriggerEvents
        {
            get { return triggerEvents; }
        }

        /// <summary>
        /// Invalidates the skeleton pose because animation data has changed.
        /// </summary>
        public void Invalidate()
        {
            // Only marks world transforms stale; listeners such as attached joint components are
            // then told through Updated.
            this.worldTransformsValid = false;
            OnUpdated();
        }

        /// <summary>
        /// Raises the <see cref="Updated"/> event.
        /// </summary>
        protected virtual void OnUpdated()
        {
            OnUpdated(EventArgs.Empty);
        }

        private void OnUpdated(EventArgs e)
        {
            var ev = this.Updated;
            if (ev != null)
            {
                ev(this, e);
            }
        }

        public void TriggerPendingEvents()
        {
            // Snapshots the pending events before raising them, so handlers that add events do not
            // change the list being walked.
            var args = triggerEvents.Select(t => new TriggerEventArgs(t.Value, t.Key)).ToArray();
            args.Foreach(OnEventTriggered);
            // Events queued during handlers are cleared as well as the ones just raised.
            triggerEvents.Clear();
        }

        private void OnEventTriggered(TriggerEventArgs e)
        {
            var ev = EventTriggered;
            if (ev != null) ev(this, e);
        }

        #endregion
    }
}
