using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Extensions;
using QuaviBex.Game;
using GameComponent = QuaviBex.Game.GameComponent;
using QuaviBex.MathHelpers;
using System.ComponentModel;

namespace QuaviBex.Game2D
{
    /// <summary>
    /// Either parent may be null when the transform is attached to, or detached from, a parent.
    /// </summary>
    public class ParentChangedEventArgs : EventArgs
    {
        public ITransformProvider NewParent { get; private set; }
        public ITransformProvider OldParent { get; private set; }

        public ParentChangedEventArgs(ITransformProvider newParent, ITransformProvider oldParent)
        {
            this.NewParent = newParent;
            this.OldParent = oldParent;
        }
    }

    /// <summary>
    /// Computes the local and world transforms of a game object,
    /// relative to the transform of its parent object if it has one.
    /// </summary>
    public abstract class TransformComponent : GameComponent, ITransformProvider
    {
        /// <summary>
        /// Stored on the owner game object through the property database rather than in this
        /// component; defaults to false.
        /// </summary>
        public static readonly GamePropertyMetadata<bool> ApplyParallaxMetadata = GamePropertyDatabase.CreateProperty<bool>(
            "Apply Parallax", null, null,
            false);

        /// <summary>
        /// The parent transform.
        /// </summary>
        private ITransformProvider parent;

        /// <summary>
        /// Whether the parent transform is valid.
        /// </summary>
        private bool parentTransformValid;

        /// <summary>
        /// The world position of the transform.
        /// </summary>
        private Vector2 worldPosition;

        /// <summary>
        /// The world scale of the transform.
        /// </summary>
        private Vector2 worldScale;

        /// <summary>
        /// The world rotation of the transform.
        /// </summary>
        private float worldRotation;
        
        float worldDepth;

        /// <summary>
        /// Whether the world transform is valid.
        /// </summary>
        private bool worldTransformValid;

        /// <summary>
        /// Whether the inverse world transform is valid.
        /// </summary>
        private bool inverseWorldTransformValid;

        /// <summary>
        /// Whether the transform is valid.
        /// </summary>
        private bool transformValid;

        /// <summary>
        /// Whether the inverse transform is valid.
        /// </summary>
        private bool inverseTransformValid;

        /// <summary>
        /// The world transform matrix.
        /// </summary>
        private Matrix worldTransform;

        /// <summary>
        /// The inverse world transform matrix.
        /// </summary>
        private Matrix inverseWorldTransform;

        /// <summary>
        /// The transform matrix.
        /// </summary>
        private Matrix transform;

        /// <summary>
        /// The inverse transform matrix.
        /// </summary>
        private Matrix inverseTransform;
        
        /// <summary>
        /// Invoked when the transform changes.
        /// </summary>
        public event EventHandler<EventArgs> TransformChanged;

        /// <summary>
        /// Invoked when the world transform changes.
        /// </summary>
        public event EventHandler<EventArgs> WorldTransformChanged;

        public event EventHandler<ParentChangedEventArgs> ParentChanged;

        public Vector2 Position { get { return GetPosition(); } }

        public float Depth { get { return GetDepth();} }

        public Vector2 Scale { get { return GetScale();} }

        public float WorldAngle { get; private set; }

        /// <summary>
        /// Angle of the world position about the origin, mapped into [0, 2π). For example, (0, -1)
        /// gives -π/2 from Atan2 and is stored as 3π/2. Atan2(0, 0) is 0.
        /// </summary>
        private void CalculateAngle()
        {
            float angle = (float)Math.Atan2(worldPosition.Y, worldPosition.X);
            if (angle < 0)
                angle += (float)Math.PI * 2;
            this.WorldAngle = angle;
        }

        public float Rotation { get { return GetRotation(); } }


        #region Properties

        /// <summary>
        /// Gets the transform matrix.
        /// </summary>
        public Matrix Transform
        {
            get
            {
                this.ValidateTransform();
                return this.transform;
            }
        }

        /// <summary>
        /// Gets the inverse transform matrix.
        /// </summary>
        public Matrix InverseTransform
        {
            get
            {
                this.ValidateInverseTransform();
                return this.inverseTransform;
            }
        }

        /// <summary>
        /// Gets the world transform matrix.
        /// </summary>
        [Browsable(false)]
        public Matrix WorldTransform
        {
            get
            {
                this.ValidateWorldTransform();
                return this.worldTransform;
            }
        }

        /// <summary>
        /// Gets the inverse world transform matrix.
        /// </summary>
        [Browsable(false)]
        public Matrix InverseWorldTransform
        {
            get
            {
                this.ValidateInverseWorldTransform();
                return this.inverseWorldTransform;
            }
        }

        /// <summary>
        /// Gets or sets the parent transform.
        /// </summary>
        public ITransformProvider Parent
        {
            get { return parent; }

            set
            {
                // Returning early avoids subscribing twice to the same parent and raising events
                // when nothing changed.
                if (this.parent == value)
                    return;

                // Detaches from the old parent first so its later changes no longer invalidate
                // this transform.
                if (this.parent != null)
                    this.parent.WorldTransformChanged -= this.OnParentTransformChanged;

                var oldParent = this.parent;

                this.parent = value;
                if (this.parent != null)
                    this.parent.WorldTransformChanged += this.OnParentTransformChanged;

                // These handlers run before the world caches are invalidated below.
                var pcChanged = ParentChanged;
                if(pcChanged != null)
                {
                    var args = new ParentChangedEventArgs(parent, oldParent);
                    pcChanged(this, args);
                }

                // A new parent moves this object in world space, so world values are invalidated
                // and children are notified.
                this.OnWorldTransformChanged();
            }
        }

        /// <summary>
        /// Gets the world position of the transform.
        /// </summary>
        public Vector2 WorldPosition
        {
            get
            {
                // World getters recompute lazily by reading the parent's world values up the
                // chain; each level caches its result until its parent reports a change.
                this.ValidateParentTransform();
                return this.worldPosition;
            }
        }

        /// <summary>
        /// Gets the world rotation of the transform.
        /// </summary>
        public float WorldRotation
        {
            get
            {
                this.ValidateParentTransform();
                return this.worldRotation;
            }
        }

        /// <summary>
        /// Gets the world scale of the transform.
        /// </summary>
        public Vector2 WorldScale
        {
            get
            {
                this.ValidateParentTransform();
                return this.worldScale;
            }
        }

        public float WorldDepth
        {
            get
            {
                this.ValidateParentTransform();
                return this.worldDepth;
            }
        }

        /// <summary>
        /// Reads and writes the owner's property, not a field of this component.
        /// </summary>
        public bool ApplyParallax
        {
            get { return this.Owner.GetValue(TransformComponent.ApplyParallaxMetadata); }
            set { this.Owner.SetValue(TransformComponent.ApplyParallaxMetadata, value); }
        }
        #endregion

        #region Virtual Methods

        #endregion

        /// <summary>
        /// Local values supplied by the subclass; the local matrices and the parentless world
        /// values are built from them.
        /// </summary>
        protected abstract Vector2 GetPosition();
        protected abstract float GetDepth();
        protected abstract Vector2 GetScale();
        protected abstract float GetRotation();

        #region Transform
        #region Event Raisers
        /// <summary>
        /// Raises the transform changed event.
        /// </summary>
        protected void OnTransformChanged()
        {
            this.transformValid = this.inverseTransformValid = false;
            var transformChanged = this.TransformChanged;
            if (transformChanged != null)
                transformChanged(this, EventArgs.Empty);
            // A local change also moves the object in world space, so the world caches are cleared
            // too.
            this.OnWorldTransformChanged();
        }

        /// <summary>
        /// Raises the world transform changed event.
        /// </summary>
        protected void OnWorldTransformChanged()
        {
            // Clearing parentTransformValid forces world position, scale, rotation and depth to be
            // recomputed on the next read.
            this.parentTransformValid = false;
            this.inverseWorldTransformValid = false;
            this.worldTransformValid = false;

            // Children subscribe to this event through Parent, so invalidation spreads down the
            // whole hierarchy.
            var worldTransformChanged = this.WorldTransformChanged;

            if (worldTransformChanged != null)
                worldTransformChanged(this, EventArgs.Empty);
        }
        #endregion

        #region Validation
        /// <summary>
        /// Validates the world transform.
        /// </summary>
        private void ValidateWorldTransform()
        {
            if (this.worldTransformValid)
                return;

            // The World* getters validate the parent-derived values first, so this matrix reflects
            // the current parent chain.
            this.worldTransform = MatrixHelper.CreateTransform(this.WorldPosition, this.WorldScale, this.WorldRotation);
            this.CalculateAngle();
            this.worldTransformValid = true;
        }

        /// <summary>
        /// Validates the transform.
        /// </summary>
        private void ValidateTransform()
        {
            if (this.transformValid)
                return;

            this.transform = MatrixHelper.CreateTransform(this.Position, this.Scale, this.Rotation);
            this.transformValid = true;
        }

        /// <summary>
        /// Validates the inverse world transform.
        /// </summary>
        private void ValidateInverseWorldTransform()
        {
            if (this.inverseWorldTransformValid)
                return;

            // Built from the world components, not by inverting the world matrix.
            this.inverseWorldTransform = MatrixHelper.CreateInverseTransform(this.WorldPosition, this.WorldScale, this.WorldRotation);

            this.inverseWorldTransformValid = true;
        }

        /// <summary>
        /// Validates the inverse transform.
        /// </summary>
        private void ValidateInverseTransform()
        {
            if (this.inverseTransformValid)
                return;

            this.inverseTransform = MatrixHelper.CreateInverseTransform(this.Position, this.Scale, this.Rotation);

            this.inverseTransformValid = true;
        }

        /// <summary>
        /// Validates the parent transform.
        /// </summary>
        private void ValidateParentTransform()
        {
            if (this.parentTransformValid)
                return;

            // With no parent, the world values equal the local ones.
            if (this.parent == null)
            {
                this.worldPosition = this.Position;
                this.worldScale = this.Scale;
                this.worldRotation = this.Rotation;
                this.worldDepth = this.Depth;
            }
            else
            {
                // Rotations add and scales multiply per axis. For example, scale (2,2) under a
                // parent scale of (0.5,1) gives (1,2).
                this.worldRotation = this.Rotation + this.parent.WorldRotation;

                this.worldScale = this.Scale * this.parent.WorldScale;

                // The local position is scaled by the parent's world scale, rotated by its world
                // rotation, then offset by its world position. A parent at (10,5) with scale (2,2)
                // and rotation 0 puts local (3,1) at (16,7).
                this.worldPosition = VectorEx.Rotate(this.Position * this.parent.WorldScale, parent.WorldRotation) + this.parent.WorldPosition;

                // Depth is additive: a local depth of 0.1 under a parent depth of 0.5 gives 0.6.
                this.worldDepth = this.Depth + this.parent.WorldDepth;
            }
            // Recomputed here because the world position may have changed.
            this.CalculateAngle();
            this.parentTransformValid = true;
        }

        /// <summary>
        /// Invoked when the parent transform changes.
        /// </summary>
        private void OnParentTransformChanged(object sender, EventArgs e)
        {
            this.OnWorldTransformChanged();
        }
        #endregion
        #endregion

        protected override void OnAttached()
        {
            base.OnAttached();

            // Picks up the parent object's transform at attach time and inherits its parallax
            // setting; later reparenting is handled by OnParentChanged.
            if (this.Owner.Parent != null && this.Owner.Parent.Components.HasComponent<ITransformProvider>())
            {
                this.Parent = this.Owner.Parent.Components.FindComponent<ITransformProvider>();
                this.ApplyParallax = this.Parent.ApplyParallax;
            }

            this.Owner.ParentChanged += OnParentChanged;
        }

        private void OnParentChanged(object sender, EventArgs e)
        {
            var parentGO = this.Owner.Parent;

            // A parent object without a transform provider leaves this transform unparented, and
            // ApplyParallax keeps its current value.
            if (parentGO != null && parentGO.Components.HasComponent<ITransformProvider>())
            {
                this.Parent = parentGO.Components.FindComponent<ITransformProvider>();
                this.ApplyParallax = this.Parent.ApplyParallax;
            }
            else
                this.Parent = null;
        }

        protected override void OnUnload()
        {
            base.OnUnload();
        }

        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            var providers = this.Owner.Components.FindComponents<ITransformProvider>();
            // Only one ITransformProvider is allowed per game object; a second one makes loading
            // fail with an exception.
            if (providers.Any(provider => provider != this))
                throw new Exception("There can only be one transform component.");
        }
    }
}
