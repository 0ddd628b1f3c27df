/*
 * Exposes one joint of a skeleton's current pose as a world-space transform provider. The world
 * transform is computed lazily: the local offset is combined with the pose's joint transform and
 * then mapped through the skeleton's transform. The cache is marked stale when the pose updates,
 * when the skeleton transform changes or when an offset property is set, and each of these raises
 * WorldTransformChanged. The joint is given by index or name and resolved in AfterLoad, after
 * OnLoad has fetched the Ticker. When the skeleton's X scale changes sign, a short timed blend
 * runs from the previous world transform to the new one while the component is registered with the
 * ticker.
 */
using System;
using Microsoft.Xna.Framework;
using Matrix = Microsoft.Xna.Framework.Matrix;
using QuaviBex.Graphics;
using Bone = QuaviBex.SkeletalAnimation.JointTransform;
using QuaviBex.SkeletalAnimation;
using System.Linq;
using QuaviBex.Collections;
using QuaviBex.Game;
using GameComponent = QuaviBex.Game.GameComponent;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Animation.Easing;
using QuaviBex.Extensions;
using System.Collections.Generic;

namespace QuaviBex.Game2D
{
    /// <summary>
    /// Provides a single joint from a Skeleton.
    /// </summary>
    public class SkeletonJointComponent : GameComponent, ITransformProvider, ISynchronousTickable
    {
        private readonly SkeletonComponent skeleton;
        /// <summary>
        /// Local offset applied together with the joint's pose transform; changed through Position,
        /// Scale and Rotation.
        /// </summary>
        private readonly SrtTransform transform;
        /// <summary>
        /// Null for the index constructors until AfterLoad fills it in from the index.
        /// </summary>
        private string jointName;
        /// <summary>
        /// Set to the skeleton's transform in AfterLoad; every world calculation maps through it.
        /// </summary>
        private ITransformProvider parentTransform;
        /// <summary>
        /// Cleared by each invalidation and by each flip tick; set once ValidateWorldTransform has
        /// recomputed the cache.
        /// </summary>
        private bool worldTransformValid;
        /// <summary>
        /// True from Flip until Tick passes the duration; while set, the blended calculation is
        /// used.
        /// </summary>
        private bool flipping;
        private bool flipped;
        private TimeSpan flipDuration;
        /// <summary>
        /// Elapsed time of the current flip, clamped to flipDuration; the ratio of the two is the
        /// blend progress.
        /// </summary>
        private TimeSpan flipTime;
        private Ticker ticker;
        /// <summary>
        /// Registration handle with the ticker, kept so a running flip registers only once and can
        /// unregister itself.
        /// </summary>
        private IndexedListNode<ISynchronousTickable> tickerEntry;
        /// <summary>
        /// Snapshot of the cached world transform taken when a flip starts; the blend begins from
        /// it.
        /// </summary>
        private SrtTransform oldWorldTransform;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonJointComponent"/> class.
        /// </summary>
        /// <param name="skeleton">The skeletal animation that owns this component.</param>
        /// <param name="joint">The joint in the skeleton to output.</param>
        /// <param name="transform">The transform to use when rendering the bone.</param>
        public SkeletonJointComponent(SkeletonComponent skeleton, int joint, JointTransform transform) : this(skeleton, joint, transform == null ? null : transform.ToSrtTransform())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonJointComponent"/> class.
        /// </summary>
        /// <param name="skeleton">The skeletal animation that owns this component.</param>
        /// <param name="joint">The joint in the skeleton to output.</param>
        public SkeletonJointComponent(SkeletonComponent skeleton, int joint) : this(skeleton, joint, (SrtTransform)null)
        {
        }

        /// <summary>
        /// Stays -1 for the name constructors until AfterLoad looks the name up.
        /// </summary>
        private int jointIndex = -1;

        /// <summary>
        /// Cached world transform read by the World* getters. It is recomputed in place normally
        /// and replaced by a new blended instance while flipping.
        /// </summary>
        private SrtTransform worldTransform = new SrtTransform();

        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonJointComponent"/> class.
        /// </summary>
        /// <param name="skeleton">The skeletal animation that owns this component.</param>
        /// <param name="joint">The joint in the skeleton to output.</param>
        /// <param name="transform">The transform to use when rendering the bone.</param>
        public SkeletonJointComponent(SkeletonComponent skeleton, int joint, SrtTransform transform)
        {
            this.skeleton = skeleton;
            this.jointIndex = joint;
            
            // A null offset becomes a new default SrtTransform.
            this.transform = transform == null ? new SrtTransform() : (SrtTransform)transform.Clone();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonJointComponent"/> class.
        /// </summary>
        /// <param name="skeleton">The skeletal animation that owns this component.</param>
        /// <param name="joint">The joint in the skeleton to output.</param>
        /// <param name="transform">The transform to use when rendering the bone.</param>
        public SkeletonJointComponent(SkeletonComponent skeleton, string joint, JointTransform transform) : this(skeleton, joint, transform == null ? null : transform.ToSrtTransform())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SkeletonJointComponent"/> class.
        /// </summary>
        /// <param name="skeleton">The skeletal animation that owns this component.</param>
        /// <param name="joint">The joint in the skeleton to output.</param>
        /// <param name="transform">The transform to use when rendering the bone.</param>
        public SkeletonJointComponent(SkeletonComponent skeleton, string joint, SrtTransform transform)
        {
            this.skeleton = skeleton;
            jointName = joint;

            this.transform = transform == null ? new SrtTransform() : (SrtTransform)transform.Clone();
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property that affects the world transform changes. This allows to flag for update all data that is cached from this transform.
        /// </summary>
        public event EventHandler<EventArgs> WorldTransformChanged;

        #endregion
        
        #region ITransformProvider Members

        /// <summary>
        /// Each World* getter recomputes the cache first if it is stale, so several reads after one
        /// change cost only one calculation.
        /// </summary>
        public Vector2 WorldPosition
        {
            get
            {
                ValidateWorldTransform();
                return worldTransform.Translation;
            }
        }

        public float WorldRotation
        {
            get
            {
                ValidateWorldTransform();
                return worldTransform.Rotation;
            }
        }

        public Vector2 WorldScale
        {
            get
            {
                ValidateWorldTransform();
                return worldTransform.Scale;
            }
        }

        public Matrix WorldTransform
        {
            get
            {
                ValidateWorldTransform();
                return worldTransform.Transform;
            }
        }

        public Matrix InverseWorldTransform
        {
            get
            {
                ValidateWorldTransform();
                return worldTransform.InverseTransform;
            }
        }

        /// <summary>
        /// Depth is added on top of the skeleton's world depth rather than transformed.
        /// </summary>
        public float WorldDepth
        {
            get { return skeleton.Transform.WorldDepth + Depth; }
        }

        public bool ApplyParallax {
            get { return skeleton.Transform.ApplyParallax; }
        }

        public float WorldAngle {
            get { return skeleton.Transform.WorldAngle; }
        }
        
        #endregion

        #region Properties

        /// <summary>
        /// Setting any offset property marks the cache stale and raises WorldTransformChanged so
        /// that dependants refresh.
        /// </summary>
        public Vector2 Position
        {
            get { return transform.Translation; }
            set
            {
                transform.Translation = value;
                InvalidateTransform();
            }
        }

        public Vector2 Scale
        {
            get { return transform.Scale; }
            set
            {
                transform.Scale = value;
                InvalidateTransform();
            }
        }

        public float Rotation
        {
            get { return transform.Rotation; }
            set
            {
                transform.Rotation = value;
                InvalidateTransform();
            }
        }

        public float Depth { get; set; }

        public bool IsFlipping
        {
            get { return flipping; }
        }
        
        #endregion

        /// <summary>
        /// Only clears the flag. The cache keeps its last computed values until a World* getter
        /// runs, and Flip relies on this when it takes its snapshot.
        /// </summary>
        private void InvalidateTransform()
        {
            worldTransformValid = false;
            OnWorldTransformChanged(EventArgs.Empty);
        }

        #region Component Methods

        protected override void OnLoad()
        {
            base.OnLoad();

            // Flip needs this ticker to register the component, so Flip called before OnLoad would
            // find it null.
            ticker = Owner.Environment.Services.GetService<Ticker>();
        }

        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            // Resolves whichever of name or index the constructor left unset. An unknown name is
            // rethrown with the name in the message.
            if (jointName != null)
            {
                try
                {
                    jointIndex = skeleton.Skeleton.Joints.GetIndex(jointName);
                }
                catch (KeyNotFoundException ex)
                {
                    throw new Exception(string.Format("Could not find the joint name {0} make sure it exists in the skeleton.", jointName), ex);
                }
            }
            else
            {
                jointName = skeleton.Skeleton.Joints.GetName(jointIndex);
            }

            // From here on, pose updates and skeleton transform changes both mark the cache stale.
            skeleton.Pose.Updated += OnPoseChanged;

            parentTransform = skeleton.Transform;
            parentTransform.WorldTransformChanged += OnParentWorldTransformChanged;

            // Records the starting sign of the skeleton's X scale so that later changes can be
            // compared against it.
            isFlipped = parentTransform.WorldScale.X < 0;
        }

        private bool isFlipped = false;
        /// <summary>
        /// Invalidates first, then starts a flip only when the sign of the X scale changes: 1 to -1
        /// flips, 1 to 2 does not. Invalidation does not recompute, so Flip snapshots the transform
        /// from before this change.
        /// </summary>
        private void OnParentWorldTransformChanged(object sender, EventArgs e)
        {
            InvalidateTransform();

            bool nowFlipped = parentTransform.WorldScale.X < 0;
            if (nowFlipped != isFlipped)
            {
                Flip();
            }

            isFlipped = nowFlipped;
        }

        protected override void OnUnload()
        {
            skeleton.Pose.Updated -= OnPoseChanged;

            base.OnUnload();
        }

        private void OnPoseChanged(object sender, EventArgs e)
        {
            // The pose has changed
            InvalidateTransform();
        }

        #endregion

        #region Methods

        #region Events

        /// <summary>
        /// The delegate is copied to a local so that a handler removed by another thread between
        /// the check and the call cannot cause a null invocation.
        /// </summary>
        private void OnWorldTransformChanged(EventArgs e)
        {
            var ev = WorldTransformChanged;
            if (ev != null)
            {
                ev(this, e);
            }
        }
        
        #endregion

        #region Calculations

        /// <summary>
        /// Picks the blended or the standard calculation and marks the cache valid; nothing is
        /// recomputed while it stays valid.
        /// </summary>
        private void ValidateWorldTransform()
        {
            if (worldTransformValid) return;

            if (flipping)
            {
                CalculateFlippingTransform();
            }
            else
            {
                CalculateStandardTransform();
            }

            worldTransformValid = true;
        }

        private void CalculateStandardTransform()
        {
            // Combines the offset with the joint's world transform from the pose, which validates
            // the pose's own cache.
            SrtTransform relative = transform * skeleton.Pose.GetWorldTransform(jointIndex);

            // Scale is multiplied per axis and the point is mapped through the skeleton transform,
            // but rotation starts from the parent's world rotation alone.
            worldTransform.Scale = relative.Scale * parentTransform.WorldScale;
            worldTransform.Rotation = parentTransform.WorldRotation;
            worldTransform.Translation = parentTransform.TransformPoint(relative.Translation);

            // The joint's rotation is reflected by the signs of the resulting scale. For example,
            // 30 degrees with scale (-1, 1) gives atan2(-0.5, 0.866), which is -30 degrees, so a
            // mirrored skeleton mirrors the angle.
            worldTransform.Rotation += (float)Math.Atan2((float)Math.Sin(relative.Rotation) * worldTransform.Scale.X, (float)Math.Cos(relative.Rotation) * worldTransform.Scale.Y);
        }

        private void CalculateFlippingTransform()
        {
            SrtTransform targetWorldTransform = new SrtTransform();
            SrtTransform relative = transform * skeleton.Pose.GetWorldTransform(jointIndex);

            targetWorldTransform.Scale = relative.Scale * parentTransform.WorldScale;
            targetWorldTransform.Rotation = parentTransform.WorldRotation;
            targetWorldTransform.Translation = parentTransform.TransformPoint(relative.Translation);

            targetWorldTransform.Rotation += (float)Math.Atan2((float)Math.Sin(relative.Rotation) * worldTransform.Scale.X, (float)Math.Cos(relative.Rotation) * worldTransform.Scale.Y);

            // Progress is elapsed time over duration: 0.05 s into the default 0.1 s gives 0.5,
            // which is eased by a Hermite ease-in-out before interpolating.
            float progress = (float)((double)flipTime.Ticks / flipDuration.Ticks);

            worldTransform = SrtTransform.Lerp(oldWorldTransform, targetWorldTransform, progress, new HermiteEase(EasingMode.EaseInOut));

            // Only the sign of the blended X scale is kept, and its size is restored from the
            // snapshot. With an old X of 2, a blended 1.5 becomes 2 and a blended -0.4 becomes -2.
            worldTransform.Scale = new Vector2(worldTransform.Scale.X / Math.Abs(worldTransform.Scale.X) * Math.Abs(oldWorldTransform.Scale.X), worldTransform.Scale.Y);
        }

        #endregion

        #endregion

        #region Ticking

        /// <summary>
        /// Runs only while registered during a flip. It advances the clock, and once the clock
        /// passes the duration it clamps it, ends the flip and unregisters. The cache is marked
        /// stale on every tick without raising WorldTransformChanged.
        /// </summary>
        public void Tick(GameTime gameTime)
        {
            flipTime += gameTime.ElapsedGameTime;

            if (flipTime > flipDuration)
            {
                flipTime = flipDuration;
                flipping = false;

                RemoveFromTicker();
            }

            worldTransformValid = false;
        }

        public void Flip(TimeSpan? duration = null)
        {
            // The default duration is 0.1 s. Calling this while a flip runs resets the clock and
            // takes a new snapshot.
            flipDuration = duration.HasValue ? duration.Value : TimeSpan.FromSeconds(0.1);
            flipTime = TimeSpan.Zero;
            flipping = true;

            oldWorldTransform = (SrtTransform)worldTransform.Clone();
            InvalidateTransform();

            AddToTicker();
        }

        private void AddToTicker()
        {
            // Registers only when there is no live entry, so repeated flips do not tick the
            // component twice.
            if (tickerEntry == null || !tickerEntry.IsValid)
            {
                tickerEntry = ticker.RegisterTickable(this);
            }
        }

        private void RemoveFromTicker()
        {
            // Tick runs only after AddToTicker, so tickerEntry is set when this is called.
            tickerEntry.Remove();
        }

        #endregion
    }
}
