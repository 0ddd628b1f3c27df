/*
 * Places its owner on a circle by turning two polar properties, Angle in radians and Distance,
 * into a cached position and rotation. Angle, Distance and Scale live as game properties on the
 * owner, so other code can animate them. OnAttached subscribes to their Changed events, which
 * clear the cache and raise OnTransformChanged, and then writes the constructor's initial values.
 * GetPosition and GetRotation recompute lazily through ValidateTransform only after an
 * invalidation, while GetScale reads the property directly.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Components
{
    class CircularTransformComponent : TransformComponent
    {
        /// <summary>
        /// Both properties are registered once, statically, with a default of 0; Angle is fed to
        /// Math.Cos and Math.Sin, so it is in radians.
        /// </summary>
        public static readonly GamePropertyMetadata<float> AnglePropertyMeta =
            GamePropertyDatabase.CreateProperty<float>("Angle", "Behavior", null, 0f);

        public static readonly GamePropertyMetadata<float> DistancePropertyMeta =
            GamePropertyDatabase.CreateProperty<float>("Distance", "Behavior", null, 0f);

        private readonly float initialAngle;
        private readonly float initialDistance;
        /// <summary>
        /// Only the three-argument constructor replaces this Spatial2D default.
        /// </summary>
        private readonly Vector2 initialScale = Spatial2D.ScalePropertyMeta.DefaultValue;
        private Vector2 position;
        private float rotation;
        /// <summary>
        /// This starts false, so the first position or rotation query computes the cache.
        /// </summary>
        private bool transformValid;

        protected override float GetDepth()
        {
            return 0.0f;
        }

        public Vector2 Scale
        {
            get { return Owner.GetValue(Spatial2D.ScalePropertyMeta); }
            set { Owner.SetValue(Spatial2D.ScalePropertyMeta, value); }
        }

        public float Angle
        {
            get { return Owner.GetValue(AnglePropertyMeta); }
            set { Owner.SetValue(AnglePropertyMeta, value); }
        }

        public float Distance
        {
            get { return Owner.GetValue(DistancePropertyMeta); }
            set { Owner.SetValue(DistancePropertyMeta, value); }
        }

        protected override Vector2 GetPosition()
        {
            ValidateTransform();
            return position;
        }

        protected override Vector2 GetScale()
        {
            return Owner.GetValue(Spatial2D.ScalePropertyMeta);
        }

        protected override float GetRotation()
        {
            ValidateTransform();
            return rotation;
        }

        private void ValidateTransform()
        {
            if (transformValid)
                return;
            var angle = Angle;
            var distance = Distance;
            // Example: with angle π/2 and distance 100 the position is about (0, 100) and the
            // rotation is 0; with angle 0 and distance 50 it is (50, 0) with rotation -π/2.
            position = new Vector2((float) Math.Cos(angle), (float) Math.Sin(angle))*distance;
            rotation = Angle - MathHelper.PiOver2;
            transformValid = true;
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            Owner.Properties.Get(Spatial2D.ScalePropertyMeta).Changed +=
                (s, e) => InvalidateTransform();
            Owner.Properties.Get(AnglePropertyMeta).Changed += (s, e) => InvalidateTransform();
            Owner.Properties.Get(DistancePropertyMeta).Changed += (s, e) => InvalidateTransform();

            // The initial values are written after the handlers are attached, so any Changed event
            // they raise also invalidates the cache.
            Angle = initialAngle;
            Distance = initialDistance;
            Scale = initialScale;
        }

        private void InvalidateTransform()
        {
            transformValid = false;
            OnTransformChanged();
        }

        public CircularTransformComponent(float angle, float distance)
        {
            initialAngle = angle;
            initialDistance = distance;
        }

        public CircularTransformComponent(float angle, float distance, Vector2 scale)
        {
            initialScale = scale;
            initialAngle = angle;
            initialDistance = distance;
        }

        public CircularTransformComponent()
        {
            // With no arguments the owner starts at the registered defaults, angle 0 and distance
            // 0, which puts it at the origin.
            initialAngle = AnglePropertyMeta.DefaultValue;
            initialDistance = DistancePropertyMeta.DefaultValue;
        }
    }
}
