/*
 * Computes its owner's world position and rotation from a point on a strip between two planet
 * contours. Layout values live in fields until the component is attached, then as properties on
 * the owner. Attaching hooks the property change events to invalidate the cached transform, then
 * copies the fields into the properties. Loading resolves the contours through GetContours, which
 * subclasses override to stand on other strips, and subscribes to their changes. Position and
 * rotation are recomputed lazily on the first read after an invalidation.
 */
using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.Model;
using Reus.View.Contours;

namespace Reus.View.Components
{
	/// <summary>
	/// Places its owner on the planet surface. The horizontal position runs once around the planet
	/// (0..1), the vertical position across the surface strip from its inner contour (0) to its
	/// outer contour (1). Displacements are added in world units along the surface and away from
	/// the centre. Over an ocean the object is lifted from the sea floor (DepthInOcean 0) up to
	/// sea level (DepthInOcean 1).
	/// </summary>
	public class SurfacePositionComponent : TransformComponent
	{
		public static readonly GamePropertyMetadata<float> HorizontalPositionPropertyMeta =
			GamePropertyDatabase.CreateProperty("HorizontalPosition", "Layout", null, 0f);

		public static readonly GamePropertyMetadata<float> VerticalPositionPropertyMeta =
			GamePropertyDatabase.CreateProperty("VerticalPosition", "Layout", null, 0f);

		public static readonly GamePropertyMetadata<float> HorizontalDisplacementPropertyMeta =
			GamePropertyDatabase.CreateProperty("HorizontalDisplacement", "Layout", null, 0f);

		public static readonly GamePropertyMetadata<float> VerticalDisplacementPropertyMeta =
			GamePropertyDatabase.CreateProperty("VerticalDisplacement", "Layout", null, 0f);

		public static readonly GamePropertyMetadata<bool> RotateWithCurvePropertyMeta =
			GamePropertyDatabase.CreateProperty("RotateWithCurve", "Layout", null, false);

		// Values set before the component is attached, written to the owner on attach.
		private float initialHorizontal;
		private float initialVertical;
		private float initialHorizontalDisplacement;
		private float initialVerticalDisplacement;
		private bool initialRotateWithCurve;
		/// <summary>
		/// This is not an owner property, so it must be changed through DepthInOcean for the change
		/// to take effect.
		/// </summary>
		private float depthInOcean;
		/// <summary>
		/// A radius from the planet centre, read from the model once at load.
		/// </summary>
		private float seaLevel;
		private SurfaceContour outer;
		private SurfaceContour inner;
		private Vector2 position;
		private float rotation;
		/// <summary>
		/// Cleared by any layout, contour or depth change, and set again by ValidateTransform.
		/// </summary>
		private bool transformValid;

		public SurfacePositionComponent(bool rotateWithCurve)
			: this(0f, 0f, rotateWithCurve)
		{
		}

		public SurfacePositionComponent(float horizontalPosition, float verticalPosition, bool rotateWithCurve = false, float depthInOcean = 1f)
		{
			this.initialHorizontal = horizontalPosition;
			this.initialVertical = verticalPosition;
			this.initialRotateWithCurve = rotateWithCurve;
			this.depthInOcean = depthInOcean;
		}

		/// <summary>
		/// x and y are relative to the patch: x = 0.5 is its middle.
		/// </summary>
		public SurfacePositionComponent(Patch patch, float x, float y, bool rotateWithCurve = false, float depthInOcean = 1f)
			: this(patch.GetRelativeCoordinate(x), y, rotateWithCurve, depthInOcean)
		{
		}

		/// <summary>
		/// Before attach, reads and writes go to the field; afterwards they go to the owner's
		/// property, whose change event invalidates the transform. The four properties below work
		/// the same way.
		/// </summary>
		public float HorizontalPosition
		{
			get { return Owner == null ? this.initialHorizontal : Owner.GetValue(HorizontalPositionPropertyMeta); }
			set
			{
				if (Owner == null)
					this.initialHorizontal = value;
				else
					Owner.SetValue(HorizontalPositionPropertyMeta, value);
			}
		}

		public float VerticalPosition
		{
			get { return Owner == null ? this.initialVertical : Owner.GetValue(VerticalPositionPropertyMeta); }
			set
			{
				if (Owner == null)
					this.initialVertical = value;
				else
					Owner.SetValue(VerticalPositionPropertyMeta, value);
			}
		}

		public float HorizontalDisplacement
		{
			get { return Owner == null ? this.initialHorizontalDisplacement : Owner.GetValue(HorizontalDisplacementPropertyMeta); }
			set
			{
				if (Owner == null)
					this.initialHorizontalDisplacement = value;
				else
					Owner.SetValue(HorizontalDisplacementPropertyMeta, value);
			}
		}

		public float VerticalDisplacement
		{
			get { return Owner == null ? this.initialVerticalDisplacement : Owner.GetValue(VerticalDisplacementPropertyMeta); }
			set
			{
				if (Owner == null)
					this.initialVerticalDisplacement = value;
				else
					Owner.SetValue(VerticalDisplacementPropertyMeta, value);
			}
		}

		public bool RotateWithCurve
		{
			get { return Owner == null ? this.initialRotateWithCurve : Owner.GetValue(RotateWithCurvePropertyMeta); }
			set
			{
				if (Owner == null)
					this.initialRotateWithCurve = value;
				else
					Owner.SetValue(RotateWithCurvePropertyMeta, value);
			}
		}

		/// <summary>
		/// Hides the base Scale and goes straight to the owner's property, so it requires an owner.
		/// </summary>
		public new Vector2 Scale
		{
			get { return Owner.GetValue(Spatial2D.ScalePropertyMeta); }
			set { Owner.SetValue(Spatial2D.ScalePropertyMeta, value); }
		}

		public float DepthInOcean
		{
			get { return this.depthInOcean; }
			set
			{
				// Invalidating makes the new depth apply on the next position read.
				this.depthInOcean = value;
				this.Invalidate();
			}
		}

		/// <summary>
		/// The outer and inner contour of the strip this component stands on.
		/// </summary>
		protected virtual void GetContours(PlanetContours contours, out SurfaceContour outerContour, out SurfaceContour innerContour)
		{
			outerContour = contours.Contour;
			innerContour = contours.Underground.Humus;
		}

		protected override void OnAttached()
		{
			base.OnAttached();
			// The handlers are hooked before the initial values are written, so those writes
			// invalidate the transform.
			foreach (var meta in new[] { HorizontalPositionPropertyMeta, VerticalPositionPropertyMeta, HorizontalDisplacementPropertyMeta, VerticalDisplacementPropertyMeta })
				Owner.Properties.Get(meta).Changed += (s, e) => this.Invalidate();
			Owner.Properties.Get(RotateWithCurvePropertyMeta).Changed += (s, e) => this.Invalidate();
			// Scale does not enter the computed position or rotation, so listeners are notified
			// but the cache stays valid.
			Owner.Properties.Get(Spatial2D.ScalePropertyMeta).Changed += (s, e) => this.OnTransformChanged();

			HorizontalPosition = this.initialHorizontal;
			VerticalPosition = this.initialVertical;
			HorizontalDisplacement = this.initialHorizontalDisplacement;
			VerticalDisplacement = this.initialVerticalDisplacement;
			RotateWithCurve = this.initialRotateWithCurve;
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			var contours = Owner.Environment.Services.GetService<PlanetContours>();
			this.seaLevel = contours.ModelSurface.Planet.SeaLevel;
			// The contours are stored so that unload unsubscribes from the same instances.
			this.GetContours(contours, out this.outer, out this.inner);
			this.outer.Changed += this.OnContourChanged;
			this.inner.Changed += this.OnContourChanged;
			this.Invalidate();
		}

		protected override void OnUnload()
		{
			this.outer.Changed -= this.OnContourChanged;
			this.inner.Changed -= this.OnContourChanged;
			base.OnUnload();
		}

		private void OnContourChanged(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		private void Invalidate()
		{
			this.transformValid = false;
			this.OnTransformChanged();
		}

		private void ValidateTransform()
		{
			if (this.transformValid)
				return;
			// Before load there are no contours, so the owner sits unrotated at the origin. The
			// flag stays false, so the real transform is computed once the component is loaded.
			if (this.outer == null)
			{
				this.position = Vector2.Zero;
				this.rotation = 0f;
				return;
			}

			float horizontal = HorizontalPosition;
			// VerticalPosition 0 lies on the inner contour and 1 on the outer; 0.5 is halfway
			// between them at that angle.
			var ground = Vector2.Lerp(this.inner.Evaluate(horizontal), this.outer.Evaluate(horizontal), VerticalPosition);
			// Example: radius 90 with sea level 100 and depth 0.5 gives 95; depth 1 lifts the
			// object to the water surface and depth 0 leaves it on the sea floor.
			float radius = ground.Length();
			// Below sea level the object rises towards the water surface by its depth in the ocean.
			if (radius < this.seaLevel && radius > 0)
				radius = MathHelper.Lerp(radius, this.seaLevel, this.depthInOcean);
			// At the exact centre there is no direction, so up falls back to the world Y axis.
			var up = radius > 0 ? Vector2.Normalize(ground) : Vector2.UnitY;
			// The along vector is up turned a quarter turn counterclockwise, the direction a
			// positive HorizontalDisplacement moves in.
			var along = new Vector2(-up.Y, up.X);
			// Vertical displacement lengthens the radius; horizontal displacement follows the
			// straight tangent at this point, not the curve.
			this.position = up * (radius + VerticalDisplacement) + along * HorizontalDisplacement;

			// Without RotateWithCurve the object points straight out from the centre: an up
			// direction at angle θ gives a rotation of θ − 90°, so an object at the top (up = +Y)
			// has rotation 0. With it, the rotation follows the outer contour's tangent, turned by
			// half a turn.
			if (RotateWithCurve)
			{
				var tangent = this.outer.EvaluateTangent(horizontal);
				this.rotation = (float)Math.Atan2(tangent.Y, tangent.X) - MathHelper.Pi;
			}
			else
				this.rotation = (float)Math.Atan2(up.Y, up.X) - MathHelper.PiOver2;
			this.transformValid = true;
		}

		protected override Vector2 GetPosition()
		{
			this.ValidateTransform();
			return this.position;
		}

		protected override float GetRotation()
		{
			this.ValidateTransform();
			return this.rotation;
		}

		protected override Vector2 GetScale()
		{
			return Owner.GetValue(Spatial2D.ScalePropertyMeta);
		}

		protected override float GetDepth()
		{
			return 0f;
		}
	}
}
