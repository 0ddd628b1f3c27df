using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;

namespace QuaviBex.Game2D
{
    /// <summary>
    /// Places its owner by a position, rotation and scale kept as properties of the owner, so they
    /// can be set by name or animated. The depth is fixed when the component is made.
    /// </summary>
    public class Spatial2D : TransformComponent
    {
        public static readonly GamePropertyMetadata<Vector2> PositionPropertyMeta =
            GamePropertyDatabase.CreateProperty("Position", "Layout", null, Vector2.Zero);

        public static readonly GamePropertyMetadata<float> RotationPropertyMeta =
            GamePropertyDatabase.CreateProperty("Rotation", "Layout", null, 0f);

        public static readonly GamePropertyMetadata<Vector2> ScalePropertyMeta =
            GamePropertyDatabase.CreateProperty("Scale", "Layout", null, Vector2.One);

        private readonly Vector2 initialPosition;
        private readonly float initialRotation;
        private readonly Vector2 initialScale;
        private readonly float depth;

        /// <summary>
        /// Without a scale the default of one is used.
        /// </summary>
        public Spatial2D(Vector2 position = default(Vector2), float rotation = 0f, Vector2? scale = null, float depth = 0f)
        {
            initialPosition = position;
            initialRotation = rotation;
            initialScale = scale ?? ScalePropertyMeta.DefaultValue;
            this.depth = depth;
        }

        public Spatial2D(SrtTransform transform)
            : this(transform.Translation, transform.Rotation, transform.Scale)
        {
        }

        public new Vector2 Position
        {
            get { return Owner.GetValue(PositionPropertyMeta); }
            set { Owner.SetValue(PositionPropertyMeta, value); }
        }

        /// <summary>
        /// In radians.
        /// </summary>
        public new float Rotation
        {
            get { return Owner.GetValue(RotationPropertyMeta); }
            set { Owner.SetValue(RotationPropertyMeta, value); }
        }

        public new Vector2 Scale
        {
            get { return Owner.GetValue(ScalePropertyMeta); }
            set { Owner.SetValue(ScalePropertyMeta, value); }
        }

        /// <summary>
        /// These three are the owner's property events, so they are only available once attached.
        /// </summary>
        public event EventHandler<GamePropertyEventArgs<Vector2>> PositionChanged
        {
            add { Owner.Properties.Get(PositionPropertyMeta).Changed += value; }
            remove { Owner.Properties.Get(PositionPropertyMeta).Changed -= value; }
        }

        public event EventHandler<GamePropertyEventArgs<float>> RotationChanged
        {
            add { Owner.Properties.Get(RotationPropertyMeta).Changed += value; }
            remove { Owner.Properties.Get(RotationPropertyMeta).Changed -= value; }
        }

        public event EventHandler<GamePropertyEventArgs<Vector2>> ScaleChanged
        {
            add { Owner.Properties.Get(ScalePropertyMeta).Changed += value; }
            remove { Owner.Properties.Get(ScalePropertyMeta).Changed -= value; }
        }

        protected override Vector2 GetPosition()
        {
            return Position;
        }

        protected override float GetRotation()
        {
            return Rotation;
        }

        protected override Vector2 GetScale()
        {
            return Scale;
        }

        protected override float GetDepth()
        {
            return depth;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // Handlers are attached before the initial values are written, so those writes also
            // invalidate the transform.
            PositionChanged += (s, e) => OnTransformChanged();
            RotationChanged += (s, e) => OnTransformChanged();
            ScaleChanged += (s, e) => OnTransformChanged();

            Position = initialPosition;
            Rotation = initialRotation;
            Scale = initialScale;
        }
    }
}
