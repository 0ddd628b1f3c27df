namespace QuaviBex
{
    using System;
    using Animation;
    using Animation.Easing;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// Represents a combination of a scale, rotation and a translation.
    /// Scaling is done first, then rotation and then translation.
    /// </summary>
    public class SrtTransform : ICloneable
    {
        /// <summary>
        /// The identity matrix. This matrix leaves all points unchanged
        /// if used in a matrix transformation.
        /// </summary>
        public static readonly SrtTransform Identity = new SrtTransform();

        /// <summary>
        /// The rotation angle, in radians
        /// </summary>
        private float rotation;

        /// <summary>
        /// The scale
        /// </summary>
        private Vector2 scale = Vector2.One;

        /// <summary>
        /// The translation
        /// </summary>
        private Vector2 translation = Vector2.Zero;

        /// <summary>
        /// The sine of the rotation angle
        /// </summary>
        private float sinAngle;

        /// <summary>
        /// The cosine of the rotation angle
        /// </summary>
        private float cosAngle;

        /// <summary>
        /// The transform <see cref="Matrix"/>
        /// </summary>
        private Matrix transform;

        /// <summary>
        /// The inverse transform <see cref="Matrix"/>
        /// </summary>
        private Matrix inverseTransform;

        /// <summary>
        /// Indicates whether the transform matrix is valid
        /// </summary>
        private bool transformValid;

        /// <summary>
        /// Indicates whether the inverse transform matrix is valid
        /// </summary>
        private bool inverseTransformValid;

        /// <summary>
        /// Indicates whether the angles are valid
        /// </summary>
        private bool anglesValid;

        /// <summary>
        /// Initializes a new instance of the SrtTransform.
        /// </summary>
        /// <param name="other">The other transform.</param>
        public SrtTransform(SrtTransform other)
        {
            // A null source keeps the default identity values. Every cache flag is still false, so
            // matrices and angles are computed on first use.
            if (other != null)
            {
                this.translation = other.Translation;
                this.rotation = other.rotation;
                this.scale = other.scale;

                // Only the source values are copied and the caches are invalidated, so cached
                // matrices are never shared with the source. They are rebuilt from these values
                // when next read.
                this.InvalidateTransform();
            }
        }

        /// <summary>
        /// Initializes a new instance of the SrtTransform.
        /// </summary>
        /// <param name="trans">The translation</param>
        /// <param name="scale">The scale</param>
        /// <param name="rot">The rotation, in radians</param>
        public SrtTransform(Vector2 trans, Vector2 scale, float rot)
        {
            // The fields are assigned directly, which skips the setters' invalidation. This works
            // only because all cache flags still hold their default false here.
            this.translation = trans;
            this.scale = scale;
            this.rotation = rot;
        }

        /// <summary>
        /// Initializes a new instance of the SrtTransform.
        /// Scale = 1, Rotation = 0, Translation = 0.
        /// </summary>
        public SrtTransform()
        {
            // The angle cache starts out matching rotation 0, but anglesValid stays false, so the
            // first read recomputes the same values.
            this.cosAngle = 1.0f;
            this.sinAngle = 0.0f;
        }

        /// <summary>
        /// Gets the cosine of the rotation value associated with this SrtTransform.
        /// </summary>
        public float CosAngle
        {
            get
            {
                this.ValidateAngles();

                return this.cosAngle;
            }
        }

        /// <summary>
        /// Gets the sine of the rotation value associated with this SrtTransform.
        /// </summary>
        public float SinAngle
        {
            get
            {
                this.ValidateAngles();

                return this.sinAngle;
            }
        }

        /// <summary>
        /// Gets a matrix representation of this transform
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
        /// Gets a matrix representation of the inverse transform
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
        /// Gets or sets the scale value associated with this SrtTransform.
        /// </summary>
        public Vector2 Scale
        {
            get
            {
                return this.scale;
            }

            set
            {
                this.scale = value;

                this.InvalidateTransform();
            }
        }

        /// <summary>
        /// Gets or sets the translation value associated with this SrtTransform.
        /// </summary>
        public Vector2 Translation
        {
            get
            {
                return this.translation;
            }

            set
            {
                this.translation = value;

                this.InvalidateTransform();
            }
        }

        /// <summary>
        /// Gets or sets the rotation value associated with this SrtTransform, in radians.
        /// </summary>
        public float Rotation
        {
            get
            {
                return this.rotation;
            }

            set
            {
                this.rotation = value;

                this.InvalidateTransform();
            }
        }

        /// <summary>
        /// Rotation is interpolated linearly on the raw angle with no wrap-around. From 0 to 3π/2
        /// at amount 0.5 gives 3π/4, turning the long way round. A null easing function means plain
        /// linear timing. Neither transform is null-checked.
        /// </summary>
        public static SrtTransform Lerp(SrtTransform a, SrtTransform b, float interpolationAmount, IEasingFunction easingFunction)
        {
            // use the easing function to map the interpolate amount (time)
            var easedAmount = easingFunction == null
                ? interpolationAmount
                : easingFunction.Ease(interpolationAmount);

            return new SrtTransform(
                Vector2.Lerp(a.Translation, b.Translation, easedAmount),
                Vector2.Lerp(a.Scale, b.Scale, easedAmount),
                a.Rotation + (b.Rotation - a.Rotation) * easedAmount);
        }

        /// <summary>
        /// Applies a first and then b. The result's translation is a's translation mapped through
        /// b, scales multiply per component and rotations add. Example: a = translate (1,0) and b =
        /// scale (2,2) with rotation π/2 give translation (0,2), scale (2,2) and rotation π/2.
        /// </summary>
        public static SrtTransform operator *(SrtTransform a, SrtTransform b)
        {
            return new SrtTransform
                       {
                           Translation = b.TransformPoint(a.Translation),
                           Scale = a.Scale * b.Scale,
                           Rotation = a.Rotation + b.Rotation
                       };
        }

        /// <summary>
        /// Invalidates the cached transform matrices and angles.
        /// </summary>
        private void InvalidateTransform()
        {
            // Every setter comes through here, so all three caches go stale together. A new cached
            // value must add its flag here too.
            this.transformValid = false;
            this.inverseTransformValid = false;
            this.anglesValid = false;
        }

        /// <summary>
        /// Recalculates the transform matrix.
        /// </summary>
        private void ValidateTransform()
        {
            // XNA matrices multiply row vectors, so the left-to-right product applies scale, then
            // rotation, then translation to a point.
            if (!this.transformValid)
            {
                // Order: first scale, then rotate, then translate.
                this.transform = Matrix.CreateScale(this.scale.X, this.scale.Y, 1) *
                                 Matrix.CreateRotationZ(this.rotation) *
                                 Matrix.CreateTranslation(this.translation.X, this.translation.Y, 0);
                this.transformValid = true;
            }
        }

        /// <summary>
        /// Recalculates the inverse transform matrix.
        /// </summary>
        private void ValidateInverseTransform()
        {
            // The steps run in reverse with negated values, undoing translation first and scale
            // last.
            if (!this.inverseTransformValid)
            {
                // The parameter in CreateScale may not be zero.
                this.inverseTransform =
                    Matrix.CreateTranslation(-this.translation.X, -this.translation.Y, 0) *
                    Matrix.CreateRotationZ(-this.rotation) *
                    Matrix.CreateScale(1f / this.scale.X, 1f / this.scale.Y, 1);
                this.inverseTransformValid = true;
            }
        }

        /// <summary>
        /// Recalculates the rotation angle related fields
        /// </summary>
        private void ValidateAngles()
        {
            // Sine and cosine are cached because the point and vector methods below use them on
            // every call.
            if (!this.anglesValid)
            {
                this.sinAngle = (float)Math.Sin(this.rotation);
                this.cosAngle = (float)Math.Cos(this.rotation);
                this.anglesValid = true;
            }
        }

        #region Methods

        /// <summary>
        /// Creates a copy of this SrtTransform.
        /// </summary>
        /// <returns>A new SrtTransform.</returns>
        public object Clone()
        {
            // Clone goes through the copy constructor, so the copy carries only scale, rotation
            // and translation and recomputes its own caches.
            return new SrtTransform(this);
        }

        /// <summary>
        /// Rotates a vector with the rotation encoded in this transform.
        /// </summary>
        /// <param name="vector">The point to rotate.</param>
        /// <returns>The rotated point.</returns>
        public Vector2 RotateVector(Vector2 vector)
        {
            // Applies rotation only; scale and translation are ignored.
            this.ValidateAngles();

            return new Vector2(
                (this.cosAngle * vector.X) - (this.sinAngle * vector.Y),
                (this.sinAngle * vector.X) + (this.cosAngle * vector.Y));
        }

        /// <summary>
        /// Transforms a vector with the transform encoded in this SrtTransform, use
        /// this method if the translation value of the transform is not of importance to
        /// you, for example when used to transform gradients, as gradients are independent
        /// of translation.
        /// </summary>
        /// <param name="vector">The vector to transform.</param>
        /// <returns>The transformed vector</returns>
        public Vector2 TransformVector(Vector2 vector)
        {
            this.ValidateAngles();

            // Applies scale and rotation but no translation, so direction-like values such as
            // gradients come out position-independent. Example: with scale (2,1) and rotation π/2,
            // vector (1,0) becomes (0,2).
            var a = vector * this.scale;

            return new Vector2(
                (this.cosAngle * a.X) - (this.sinAngle * a.Y),
                (this.sinAngle * a.X) + (this.cosAngle * a.Y));
        }

        /// <summary>
        /// Transforms the specified point with the transformation encoded in this SrtTransform.
        /// </summary>
        /// <param name="point">The point to transform</param>
        /// <returns>The transformed point</returns>
        public Vector2 TransformPoint(Vector2 point)
        {
            this.ValidateAngles();

            // Follows the same steps as Transform. With scale (2,1), rotation π/2 and translation
            // (5,5), point (1,0) scales to (2,0), rotates to (0,2) and ends at (5,7).
            var a = point * this.scale;

            return new Vector2(
                (this.cosAngle * a.X) - (this.sinAngle * a.Y),
                        (this.sinAngle * a.X) + (this.cosAngle * a.Y)) + this.translation;
        }

        /// <summary>
        /// Transforms the specified points with the transformation encoded in this SrtTransform.
        /// </summary>
        /// <param name="points">The points to transform</param>
        /// <returns>The transformed points</returns>
        public Vector2[] TransformPoint(Vector2[] points)
        {
            this.ValidateAngles();

            // A null array throws NullReferenceException, and an empty array yields an empty
            // result. The input array is not modified.
            var result = new Vector2[points.Length];

            for (var i = 0; i < result.Length; i++)
            {
                var a = points[i] * this.scale;

                result[i] = new Vector2(
                    (this.cosAngle * a.X) - (this.sinAngle * a.Y),
                            (this.sinAngle * a.X) + (this.cosAngle * a.Y)) + this.translation;
            }

            return result;
        }

        /// <summary>
        /// Transforms the specified point with the transformation encoded in this SrtTransform.
        /// </summary>
        /// <param name="point">The point to transform, will contain the result.</param>
        public void TransformPoint(ref Vector2 point)
        {
            this.ValidateAngles();

            // Overwrites the caller's variable in place instead of returning a new value.
            var a = point * this.scale;

            point = new Vector2(
                (this.cosAngle * a.X) - (this.sinAngle * a.Y),
                (this.sinAngle * a.X) + (this.cosAngle * a.Y)) + this.translation;
        }

        /// <summary>
        /// Transforms the specified vector with the transformation encoded in this SrtTransform.
        /// </summary>
        /// <param name="vector">The vector to transform</param>
        public void TransformVector(ref Vector2 vector)
        {
            this.ValidateAngles();

            var a = vector * this.scale;

            vector = new Vector2(
                (this.cosAngle * a.X) - (this.sinAngle * a.Y),
                (this.sinAngle * a.X) + (this.cosAngle * a.Y));
        }

        /// <summary>
        /// Transforms a vector with the transform encoded in this SrtTransform, use
        /// this method if the translation value of the transform is not of importance to
        /// you, for example when used to transform gradients, as gradients are independent
        /// of translation.
        /// </summary>
        /// <param name="vectors">The vectors to transform.</param>
        /// <returns>The transformed vectors.</returns>
        public Vector2[] TransformVector(Vector2[] vectors)
        {
            this.ValidateAngles();

            // Follows the same rules as the point array overload, but without translation.
            var result = new Vector2[vectors.Length];

            for (var i = 0; i < result.Length; i++)
            {
                var a = vectors[i] * this.scale;

                result[i] = new Vector2(
                    (this.cosAngle * a.X) - (this.sinAngle * a.Y),
                    (this.sinAngle * a.X) + (this.cosAngle * a.Y));
            }

            return result;
        }

        #endregion
    }
}
