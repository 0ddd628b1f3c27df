using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Animation.Easing;

namespace QuaviBex.SkeletalAnimation
{
	/// <summary>
	/// A data structure representing a translation, scale, and rotation
	/// that transform a child coordinate frame relative to a parent (joint)
	/// coordinate from.
	/// </summary>
	///
	/// <remarks>
	/// A transformation in 2D can be encoded in a 3x3 matrix format.  These
	/// 3x3 matrices are efficient to compose and inverts.  This JointTransform
	/// class presents a more intuitive and ultimately efficient representation
	/// when considering SRT transformations.  The rotation is in radians and
	/// counter-clockwise.
	/// 
	/// While 3x3 matrix transformations can be encoded into JointTransform
	/// objects, JointTransforms cannot encode general affine transformation,
	/// most notably sharing.  JointTransform are use to describe the bind
	/// pose of an articulated structure.
	/// </remarks>
	public class JointTransform : ICloneable
	{

		/// <summary>
		/// Create a JointTransform by copying another JointTransform
		/// </summary>
		/// <param name="other">The other JointTransform to copy.</param>
		public JointTransform(JointTransform other)
		{
			// A null other gives the defaults: zero translation, unit scale and no rotation.
			if (other != null)
			{
				this.translation = other.translation;
				this.rotation = other.rotation;
				this.scale = other.scale;
				InvalidateTransform();
			}
		}

		/// <summary>
		/// Create a JointTransform by populating all of its values.
		/// </summary>
		/// <param name="translation">A Vector2 encoding the translation</param>
		/// <param name="scale">A Vector2 encoding the scale factors</param>
		/// <param name="rot">A float encoding the rotation in radians counter-clockwise</param>
		public JointTransform(Vector2 translation, Vector2 scale, float rot)
		{
			// Caches start invalid, so angles and matrices are computed on first use.
			this.translation = translation;
			this.scale = scale;
			rotation = rot;
		}

		/// <summary>
		/// Create a default JointTransform that is an identity transform for all points.
		/// </summary>
		public JointTransform()
		{
			cosAngle = 1;
			sinAngle = 0;
		}

		private float rotation = 0;

		private float sinAngle;
		private float cosAngle;

		/// <summary>
		/// Return the (forward) 2D homogeneous coordinate transform matrix that
		/// encodes the SRT transformation.  The transform represents the
		/// transformation of a child coordinate frame into the parent frame.
		/// </summary>
		public Matrix Transform
		{
			get
			{
				ValidateTransform();
				return transform;
			}
		}

		/// <summary>
		/// Return the (inverse) 2D homogeneous coordinate transform matrix that
		/// encodes the SRT transformation.  The inverse transform represents the
		/// transformation of a parent coordinate frame into a child frame.
		/// </summary>
		public Matrix InverseTransform
		{
			get
			{
				ValidateInverseTransform();
				return inverseTransform;
			}
		}

		private Matrix transform;
		private Matrix inverseTransform;

		private bool transformValid;
		private bool inverseTransformValid;
		private bool anglesValid;

		/// <summary>
		/// The scale of the joint transform.
		/// </summary>
		public Vector2 Scale
		{
			get { return scale; }
			set { scale = value; InvalidateTransform(); }
		}

		private Vector2 scale = Vector2.One;

		/// <summary>
		/// The translation of the joint transform.
		/// </summary>
		public Vector2 Translation
		{
			get { return translation; }
			set { translation = value; InvalidateTransform(); }
		}

		private Vector2 translation = Vector2.Zero;

		/// <summary>
		/// The rotation of the joint transform.
		/// </summary>
		public float Rotation
		{
			get { return rotation; }
			set { rotation = value; InvalidateTransform(); }
		}

		/// <summary>
		/// Transforms a point from the child coordinate frame into the
		/// parent coordinate frame.
		/// </summary>
		/// <param name="point">The point to transform.</param>
		/// <returns>The transformed point.</returns>
		public Vector2 TransformPoint(Vector2 point)
		{
			ValidateAngles();

			// Translation is applied before scale and rotation, the same order as the Transform
			// matrix.
			point += translation;
			return ScaleRotateVector(point);
		}

		public Vector2 RotateVector(Vector2 vector)
		{
			ValidateAngles();

			return new Vector2(
				cosAngle * vector.X - sinAngle * vector.Y,
				sinAngle * vector.X + cosAngle * vector.Y);
		}

		public Vector2 ScaleRotateVector(Vector2 vector)
		{
			return RotateVector(vector * scale);
		}

		/// <summary>
		/// Any change to translation, scale or rotation drops all three caches together.
		/// </summary>
		private void InvalidateTransform()
		{
			transformValid = false;
			inverseTransformValid = false;
			anglesValid = false;
		}

		private void ValidateTransform()
		{
			if (!transformValid)
			{
				// XNA multiplies row vectors left to right: translate, then scale, then rotate.
				transform =
				    Matrix.CreateTranslation(translation.X, translation.Y, 0) *
				    Matrix.CreateScale(scale.X, scale.Y, 1) *
				    Matrix.CreateRotationZ(rotation);
				transformValid = true;
			}
		}

		private void ValidateInverseTransform()
		{
			if (!inverseTransformValid)
			{
				// The inverse applies the steps in reverse order. A zero scale component gives
				// infinite entries.
				inverseTransform =
				    Matrix.CreateRotationZ(-rotation) *
				    Matrix.CreateScale(1 / scale.X, 1 / scale.Y, 1) *
				    Matrix.CreateTranslation(-translation.X, -translation.Y, 0);
				inverseTransformValid = true;
			}
		}

		private void ValidateAngles()
		{
			if (!anglesValid)
			{
				sinAngle = (float)Math.Sin(rotation);
				cosAngle = (float)Math.Cos(rotation);
				anglesValid = true;
			}
		}

		public object Clone()
		{
			return new JointTransform(this);
		}

		public static JointTransform Lerp(JointTransform a, JointTransform b, float interpolationAmount, IEasingFunction easingFunction)
		{
			float actualInterpolationAmount = (easingFunction != null) ?
			                                  easingFunction.Ease(interpolationAmount) : interpolationAmount;

			// Takes the shortest arc. Example: 170° to -170° gives a diff of -340°, corrected to
			// +20°, so the angle passes through 180°.
			var wa = MathHelper.WrapAngle(a.Rotation);
			var wb = MathHelper.WrapAngle(b.Rotation);

			var diff = wb - wa;

			if (diff > MathHelper.Pi) diff -= 2.0f * MathHelper.Pi;
			if (diff < -MathHelper.Pi) diff += 2.0f * MathHelper.Pi;

			return new JointTransform(
			    a.translation + (b.translation - a.translation) * actualInterpolationAmount,
			    Vector2.Lerp(a.Scale, b.Scale, actualInterpolationAmount),
			                        wa + diff * actualInterpolationAmount);
		}

		/// <summary>
		/// Returns an SrtTransform that is the same as the JointTransform.  Note that this joint transform
		/// transforfms from an child coordinate frame to a parent coordinate frame, whereas an SrtTransform
		/// transforms a parent coordinate frame to a child coordinate frame.  This conversion returns the
		/// inverse transform in the form of an SrtTransform.
		/// </summary>
		/// <returns>
		/// The inverse transformation from a parent frame of reference to a child frame of reference.
		/// </returns>
		public SrtTransform ToSrtTransform()
		{
			// The translation is rotated by the joint's angle before it is handed to SrtTransform.
			ValidateAngles();
			return new SrtTransform(
			           new Vector2(
			               translation.X * cosAngle - translation.Y * sinAngle,
			               translation.X * sinAngle + translation.Y * cosAngle),
			           Scale, Rotation);
		}
	}
}
