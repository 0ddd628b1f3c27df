using System;
using System.Collections.Generic;
using System.Linq;
using Reus.View.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Actions;
using Reus.IO;
using Reus.Model;
using Reus.Settings.View;
using Reus.View.Contours;
using QuaviBex.Animation.Easing;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace Reus.View
{
	internal class CameraController : ICameraController, INotifyPropertyChanged<CameraControllerProperties>, ISerializable
	{
		private ZoomState state;
		private AudioListener audioListener;
		private Planet planet;
		private GameObject camera;
		private SurfaceContour contour;
		private ISceneCamera2D sceneCamera;
		private CameraSettings settings;

		public CameraController()
		{ }

		public CameraController(Planet planet, ReferencedContentManager content, GameObject camera, SurfaceContour contour)
		{
			Initialize(planet, content, camera, contour);
		}

		private void Initialize(Planet planet, ReferencedContentManager content, GameObject camera, SurfaceContour contour)
		{
			this.audioListener = audioListener;
			this.planet = planet;
			this.camera = camera;
			this.contour = contour;
			sceneCamera = camera.Components.FindComponent<CameraComponent>();
			settings = content.Load<CameraSettings>("Settings/View/Camera");

			ZoomLevel = (float)GetZoomLevelFromEnum(SetCameraTargetZoom.PlanetOverview);
			state = ZoomState.PlanetOverview;
			planetAngle = (float)Math.PI;
			AllowUserInteraction = true;
			ParallaxParameters = new ParallaxParameters();
		}

		public void OnMouseMoved(Vector2 screenPosition)
		{
			mouseScreenPosition = screenPosition;
		}

		public void OnLeftMouseDown(bool isDoubleClick)
		{
			mouseDownAngle = MousePlanetAngle;

			if(!AllowUserInteraction)
				return;

			if(isDoubleClick)
			{
				// Trigger a zoom to Planet level
				SetTarget(MousePlanetAngle, SetCameraTargetZoom.PlanetLevel, duration: TimeSpan.FromSeconds(1));
			}
			else
			{
				if(hasTarget)
					OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetAbandoned));
				isDragging = true;
				hasTarget = false;
			}
		}

		public void OnLeftMouseUp()
		{
			isDragging = false;
		}

		public void OnMouseWheelRotated(float ticks)
		{
			if(AllowUserInteraction)
			{
				if(hasTarget)
					OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetAbandoned));
				hasTarget = false;
				scrollTicks += ticks;
			}
		}

		public void Update(TimeSpan deltaTimeUI, TimeSpan deltaTimeGame)
		{
			// A zero UI delta would make the scroll momentum a division by zero, and
			// ApplyMouseDrag would divide by it too, so the whole frame is skipped.
			if(deltaTimeUI.Ticks == 0)
				return;

			var oldPlanetAngle = planetAngle;

			// Wheel ticks are turned into a rate per second, so the same wheel turn gives the same
			// momentum at any frame rate. ApplyZoomDrag then blends this momentum into
			// zoomVelocity and resets it to zero.
			zoomMomentum += (float)(scrollTicks * settings.ScrollSpeed / deltaTimeUI.TotalSeconds);
			scrollTicks = 0;

			// Only one source moves the angle per frame. Dragging wins over a target, and the
			// target wins over keyboard rotation and its leftover velocity.
			if(isDragging)
				ApplyMouseDrag(deltaTimeUI);
			else if(hasTarget)
				MoveToTarget(targetFromUI ? deltaTimeUI : deltaTimeGame);
			else
				ApplyRotationDrag(deltaTimeUI);

			// Ensure planetAngle is within [0, 2pi]
			planetAngle = WrapAngle(planetAngle);

			// While a target is active, MoveToTarget sets ZoomLevel directly, so wheel and key
			// zoom and the zoom state machine are held off until the target ends.
			if(!hasTarget)
			{
				ApplyZoomDrag(deltaTimeUI);
				UpdateZoomState(deltaTimeUI);
			}

			// Update camera fields to what they are supposed to be
			float desiredElevation = GetElevationAtPlanetAngle();
			// Frame-rate independent smoothing: after one second only 1% of the old elevation
			// remains, whatever the frame length. At 60 fps each frame keeps 0.01^(1/60), about
			// 0.926, of the old value.
			float elevationDrag = (float)Math.Pow(0.01f, deltaTimeUI.TotalSeconds);
			elevation = elevation * elevationDrag + desiredElevation * (1f - elevationDrag);

			float p = elevation * GetZoomToPositionLength();
			Position = new Vector2((float)Math.Sin(planetAngle), -(float)Math.Cos(planetAngle)) * p;
			Rotation = (float)(planetAngle - (float)Math.PI);

			// The change event only fires when the angle moved by more than 1e-5 radians. Steady
			// frames and tiny float jitter raise no event.
			if(Math.Abs(oldPlanetAngle - planetAngle) > 1e-5)
				propertyChangedEvents.InvokePropertyChanged(this, CameraControllerProperties.CameraPosition);

			AddCameraShake(deltaTimeUI);

			ParallaxParameters.CameraAngle = PlanetAngle;
			// Example: Zoom 0 gives 1, and Zoom 1 gives 0.5^10, about 0.001. Zoom 2 or more drives
			// the base to zero or below, so the even power rises again.
			ParallaxParameters.CameraZoom = (float)Math.Pow(1 - ((Zoom) * 0.5f), 10);
		}

		/// <summary>
		/// Three-state zoom machine. In overview the level decays toward 0. Past a velocity of 0.2
		/// it climbs at least 2 per second until it is within 0.1 of the planet level. At planet
		/// level, any level below it springs back with a 0.03 s time constant, unless the user
		/// pulls out faster than -0.2.
		/// </summary>
		private void UpdateZoomState(TimeSpan deltaTime)
		{
			switch(state)
			{
				case ZoomState.PlanetOverview:
					// Exponential decay toward 0 with a 0.3 s time constant. Leaving overview
					// needs zoom velocity, not a change in level.
					ZoomLevel -= (ZoomLevel / 0.3f) * (float)deltaTime.TotalSeconds;
					if(zoomVelocity > 0.2f)
						state = ZoomState.ToPlanetLevel;
					break;
				case ZoomState.ToPlanetLevel:
					ZoomLevel += (float)((zoomVelocity + 2) * deltaTime.TotalSeconds);
					// Velocity is used up each frame in this state, so the +2 floor drives the
					// approach even without further input.
					zoomVelocity = 0;
					if(ZoomLevel > ZoomPlanetLevel - 0.1f)
						state = ZoomState.AtPlanetLevel;
					break;
				case ZoomState.AtPlanetLevel:
					ZoomLevel += (float)(zoomVelocity * deltaTime.TotalSeconds);
					if(ZoomLevel < ZoomPlanetLevel)
					{
						ZoomLevel -= ((ZoomLevel - ZoomPlanetLevel) / 0.03f) * (float)deltaTime.TotalSeconds;
						if(zoomVelocity < -0.2f)
							state = ZoomState.PlanetOverview;
					}
					break;
			}
		}

		private void ApplyZoomDrag(TimeSpan deltaTime)
		{
			// Apply velocity drag to zoom speed
			if(deltaTime.TotalSeconds > 0 && Math.Abs(zoomMomentum) > float.Epsilon)
			{
				// Momentum only pulls velocity when there is some, and the pull weight grows with
				// frame time (90% per second). The later 0.001 per second drag then always
				// applies.
				double drag = Math.Pow(0.1f, deltaTime.TotalSeconds);
				zoomVelocity = drag * zoomVelocity + zoomMomentum * (1 - drag);
			}

			// Apply keyboard / user input
			if(keyUpIsDown)
			{
				if(hasTarget)
					OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetAbandoned));
				if(state == ZoomState.PlanetOverview)
					state = ZoomState.ToPlanetLevel;
				zoomAcceleration += 2;
			}
			if(keyDownIsDown)
			{
				if(hasTarget)
					OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetAbandoned));
				zoomAcceleration -= 2;
				// Zooming out only drops to overview when velocity is small and negative (between
				// -0.15 and 0) while already below the planet level. This stops one tap at full
				// speed from skipping the spring-back.
				if(ZoomLevel < ZoomPlanetLevel && zoomVelocity < 0 && zoomVelocity > -0.15f)
					state = ZoomState.PlanetOverview;
			}

			// Update zoomVelocity based on zoomAcceleration and drag
			zoomVelocity += zoomAcceleration * deltaTime.TotalSeconds;
			zoomAcceleration = 0;

			float drag2 = (float)Math.Pow(0.001, deltaTime.TotalSeconds);
			zoomVelocity *= drag2;

			zoomMomentum = 0;
		}

		private void ApplyRotationDrag(TimeSpan deltaTime)
		{
			// Apply keyboard / user input
			float a = 0;
			float angleAcceleration = 0;

			// Key rotation accelerates at 5 rad/s² away from planet level. At planet level the
			// value goes from 5 at the planet level down to 2.5 when y = 1, which is 0.4 above it,
			// so turning slows as the view zooms in.
			if(state != ZoomState.AtPlanetLevel)
				angleAcceleration = 5;
			else
			{
				float y = (zoomLevel - ZoomPlanetLevel) / 0.4f;
				float z = 1 - (1 - y) * (1 - y);
				z = 1 - (1 - y) * (1 - y);
				angleAcceleration = (float)(((1 - Math.Pow(z, 2)) * 0.5 + 0.5) * 5);
			}

			if(keyLeftIsDown)
			{
				if(hasTarget)
					OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetAbandoned));
				a -= angleAcceleration;
			}
			if(keyRightIsDown)
			{
				if(hasTarget)
					OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetAbandoned));
				a += angleAcceleration;
			}

			planetAngleAcceleration += a;

			// Update planetAngle based on planetAngleVelocity and angleDrag
			if(Math.Abs(planetAngleVelocity) > float.Epsilon || Math.Abs(planetAngleAcceleration) > float.Epsilon)
			{
				planetAngleVelocity += planetAngleAcceleration * deltaTime.TotalSeconds;
				planetAngleAcceleration = 0;

				var delta = planetAngleVelocity * deltaTime.TotalSeconds;
				// The angle is reduced by the velocity, so Right (positive acceleration) lowers
				// planetAngle.
				planetAngle -= delta;

				float drag = (float)Math.Pow(0.0001, deltaTime.TotalSeconds);
				planetAngleVelocity *= drag;
			}
		}

		private void ApplyMouseDrag(TimeSpan deltaTime)
		{
			// The angle under the mouse is compared with the angle at press time, and the planet
			// is rotated so that point stays under the cursor.
			var delta = MousePlanetAngle - mouseDownAngle;

			// Ensure that delta is within [-pi, pi].
			if(delta >= Math.PI)
				delta -= Math.PI * 2;
			else if(delta <= -Math.PI)
				delta += Math.PI * 2;

			// Move the planet to match the old mouse position with the new mouse position
			planetAngle -= delta;

			double deltaSpeed = delta / deltaTime.TotalSeconds;
			// Drag speed is smoothed 70/30 into the velocity, so letting go hands the last motion
			// on to ApplyRotationDrag as inertia.
			planetAngleVelocity = planetAngleVelocity * 0.7f + deltaSpeed * 0.3f;
			planetAngleAcceleration = 0;
		}

		private Vector2 MouseWorldPosition { get { return sceneCamera.ConvertToWorld(mouseScreenPosition); } }

		/// <summary>
		/// Returns the angle in [0, 2pi). The loop handles negative angles, which % alone would
		/// leave negative.
		/// </summary>
		private double WrapAngle(double angle)
		{
			while(angle < 0)
				angle += 2 * (float)Math.PI;
			return angle % (2 * (float)Math.PI);
		}

		protected float ZoomPlanetLevel { get { return settings.PlanetLevel; } }

		private float MousePlanetAngle { get { var a = MouseWorldPosition; return (float)Math.Atan2(a.Y, a.X); } }

		protected Vector2 Position
		{
			get { return camera.GetValue(Spatial2D.PositionPropertyMeta); }
			set { camera.SetValue(Spatial2D.PositionPropertyMeta, value); }
		}

		protected float Rotation
		{
			get { return camera.GetValue(Spatial2D.RotationPropertyMeta); }
			set { camera.SetValue(Spatial2D.RotationPropertyMeta, value); }
		}

		public float Zoom
		{
			get { return camera.GetValue(CameraComponent.ZoomPropertyMeta); }
			set { camera.SetValue(CameraComponent.ZoomPropertyMeta, value); }
		}

		/// <summary>
		/// The zoom level is mapped through a cubic Bezier from (0,0) to (1,1) with control points
		/// (0.3,0.3) and (-0.1,1.2). Because the curve is given as y over x, x = zoom has to be
		/// solved for t first. Levels at or below 0 fall back to a straight line with the first
		/// control slope (0.707 per unit).
		/// </summary>
		private float GetZoomToPositionLength()
		{
			float x = Math.Min(zoomLevel, 1);
			Vector2[] points = new[]
				{
					Vector2.Zero,
					new Vector2(0.3f, 0.3f),
					new Vector2(-0.1f, 1.2f),
					Vector2.One,
				};

			if(x > 0)
			{
				var xBezier = BezierToPower(points.Select(p => p.X).ToArray());
				var yBezier = BezierToPower(points.Select(p => p.Y).ToArray());

				var xPolynomial = SolveCubic(new double[]
					{
						xBezier[0] - x, // X-Offset must be set on x instead of 0 to get y for x
						xBezier[1],
						xBezier[2],
						xBezier[3],
					});
				// Roots are kept with a small tolerance outside [0,1] to allow for rounding. Min
				// throws if none fall inside, so x must stay in (0,1].
				var t = (float)xPolynomial.Where(v => v >= -0.001 && v <= 1.001).Min();

				// Evaluate y(t)
				x = (((yBezier[3] * t) + yBezier[2]) * t + yBezier[1]) * t + yBezier[0]; 
			}
			else
				x *= Vector2.Normalize(points[1]).Y;

			return x;
		}

		/// <summary>
		/// Real roots of c0 + c1 t + c2 t² + c3 t³ = 0 by the depressed-cubic method. c3 must not
		/// be zero. Returns three roots, two roots, one root, or none when p and q both vanish.
		/// </summary>
		private double[] SolveCubic(double[] c)
		{
			double[] s;

			// Modifications (see numerical recipes):
			//
			// * Divide all variables by c[3]
			// * Shift the coordinate system to -c[2] / c[3]
			// * Remove the y^2 term
			//
			// This turns x^3 +a2x^2 + a1x + a0 = 0 into
			//		and solving 
			//		x^3 + p*x = q

			var d = c[2] / c[3];
			var x = c[1] / c[3];
			var v = c[0] / c[3];
			var a2squared = d*d;
			var p = 1.0d/3*(-1.0d/3*a2squared + x);
			var q = 1.0d/2*(2.0d/27* d* a2squared - 1.0d/3* d* x + v);
			var pcubed = p*p*p;
			var det = q * q + pcubed;
			if(Math.Abs(det - 0) < 0.000000001)
				if(Math.Abs(q - 0) < 0.000000001)
					s = new double[]{};
				else
				{
					double u = q > 0 ? Math.Pow(q, 1.0d/3) : -Math.Pow(-q, 1.0d/3);
					s = new double[] {2*u, -u};
				}
			else if(det < 0)
			{
				double phivar = 1.0d/3 * Math.Acos(-q / Math.Sqrt(-pcubed));
				double t = 2 * Math.Sqrt(-p);
				s = new double[]{t * Math.Cos(phivar),-t * Math.Cos(phivar + Math.PI / 3.0d),-t * Math.Cos(phivar - Math.PI / 3.0d)};
			}
			else
			{
				var sqrtD = Math.Sqrt(det);
				var u = sqrtD - q > 0 ? Math.Pow(sqrtD - q, 1.0d/3) : -Math.Pow(-sqrtD + q, 1.0d/3);
				var v2 = sqrtD + q > 0 ? -Math.Pow(sqrtD + q, 1.0d/3) : Math.Pow(-sqrtD - q, 1.0d/3);
				s = new double[] {u + v2};
			}

			// Undoes the shift by a2/3 that removed the squared term.
			var z = 1.0d/3.0d * d;
			for(int i = 0; i < s.Length; i++)
            	s[i] -= z;

			return s;
		}

		/// <summary>
		/// Converts the four Bernstein weights of a cubic Bezier to power-basis coefficients
		/// a0..a3, lowest first. Example: for X weights 0, 0.3, -0.1, 1 this gives [0, 0.9, -2.1,
		/// 2.2].
		/// </summary>
		private float[] BezierToPower(float[] poly)
		{
			var x0 = poly[0];
			var x1 = poly[1];
			var x2 = poly[2];
			var x3 = poly[3];
			return new[] { poly[0], (-3 * x0) + (3 * x1), (3 * x0) - (6 * x1) + (3 * x2), -x0 + (3 * x1) - (3 * x2) + x3 };
		}

		public ISceneCamera2D Camera { get { return sceneCamera; } }

		public ParallaxSettings ParallaxSettings { get { return settings.ParallaxSettings; } }
		public ParallaxParameters ParallaxParameters { get; private set; }

		public float ZoomLevel
		{
			get { return zoomLevel; }
			set
			{
				if(zoomLevel == value)
					return;
				// Levels are capped at 1 but not floored, so negative values reach Zoom below
				// MinZoom. The ease-out x = 1-(1-z)² maps 0.5 to 0.75 of the zoom range.
				zoomLevel = Math.Min(1f, value);
				float x = 1 - ((1 - zoomLevel) * (1 - zoomLevel));
				x = 1 - (1 - zoomLevel) * (1 - zoomLevel);
				Zoom = (x * (settings.MaxZoom - settings.MinZoom)) + settings.MinZoom;
				InvokePropertyChanged(CameraControllerProperties.CameraZoom);
			}
		}

		/// <summary>
		/// Returns the patch angle the camera is pointing at
		/// </summary>
		public float PatchPlanetAngle
		{
			get
			{
				// The this value normalizes any PlanetAngle to the range [0, PlanetPatchCount]. PatchPlanetAngle = 0 is center of the first visible patch
				return (float)((planetAngle - (float)Math.PI / 2) / (2 * (float)Math.PI) * planet.Surface.Count + planet.Surface.Count) % planet.Surface.Count;
			}
		}

		/// <summary>
		/// Returns the angle the camera is pointing at, in radians, between [0, 2pi]
		/// </summary>
		public float PlanetAngle
		{
			get { return (float)planetAngle; }
		}

		/// <summary>
		/// Returns the number of patches currently visible
		/// </summary>
		public int NumVisiblePatches
		{
			get
			{
				float width = sceneCamera.WorldExtends.X;
				// Visible world width divided by the sea-level circumference gives the visible
				// share of the circle, which is then rounded up to whole patches.
				float f = width / (2 * planet.SeaLevel * (float)Math.PI);
				return (int)Math.Ceiling(f * planet.Surface.Count);
			}
		}

		private enum ZoomState
		{
			PlanetOverview,
			ToPlanetLevel,
			AtPlanetLevel
		}

		/// <summary>
		/// Sets a target angle for the camera to be pointing at.
		/// </summary>
		/// <param name="target">The patch to which to align the camera.</param>
		/// <param name="setCameraTargetZoom">The zoom level to zoom to. Is ignored if <paramref name="allowZoomOut" /> = false and already zoomed out. </param>
		/// <param name="allowZoomOut">Allows the camera to zoom out while moving to the <paramref name="target"/>.</param>
		/// <param name="duration">Duration of the movement time. </param>
		/// <param name="easingFunction">The easing function to use.</param>
		/// <param name="fromUI">Indicates whether the SetTarget was triggered from the User Interface</param>
		public void SetTarget(Patch target, SetCameraTargetZoom setCameraTargetZoom, bool allowZoomOut = false, TimeSpan? duration = null, IEasingFunction easingFunction = null, bool fromUI = false)
		{
			// The angle of the patch centre: patch i of N sits at (i + 0.5)/N of a full turn.
			SetTarget((target.Index + 0.5f) / planet.PlanetPatchCount * (float)Math.PI * 2, setCameraTargetZoom, allowZoomOut, duration, easingFunction, fromUI);
		}

		/// <summary>
		/// Sets a target angle for the camera to be pointing at.
		/// </summary>
		/// <param name="angle">The angle in radians [-180; +180] (For using a value from <see cref="Patch"/>, they must be normalized</param>
		/// <param name="setCameraTargetZoom">The zoom level to zoom to. Is ignored if <paramref name="allowZoomOut" /> = false and already zoomed out. </param>
		/// <param name="allowZoomOut">Allows the camera to zoom out while moving to the <paramref name="angle"/>.</param>
		/// <param name="duration">Duration of the movement time. </param>
		/// <param name="easingFunction">The easing function to use.</param>
		/// <param name="fromUI">Indicates whether the SetTarget was triggered from the User Interface</param>
		public void SetTarget(float angle, SetCameraTargetZoom setCameraTargetZoom, bool allowZoomOut = false, TimeSpan? duration = null, IEasingFunction easingFunction = null, bool fromUI = false)
		{
			// A target that is still running is ended with TargetReplaced before the new one is
			// stored, so listeners always hear how each target ended.
			if(hasTarget)
				OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetReplaced));

			hasTarget = true;
			isDragging = false;
			zoomVelocity = 0;
			targetFromUI = fromUI;

			planetTargetFrom = planetAngle;
			planetTarget = angle;

			zoomTarget = GetZoomLevelFromEnum(setCameraTargetZoom);
			zoomTargetFrom = ZoomLevel;

			targetTime = duration.HasValue ? duration.Value.TotalSeconds : 2d;
			targetTimeNow = 0;
			targetEasingFunction = easingFunction ?? new HermiteEase(EasingMode.InOut);

			// Without allowZoomOut, a target never lowers the zoom. The state checks below then
			// move the state machine to match the target's side of the planet level.
			if(zoomLevel > zoomTarget && !allowZoomOut)
				zoomTarget = zoomLevel;
			if(zoomTarget > ZoomPlanetLevel && state == ZoomState.PlanetOverview)
				state = ZoomState.ToPlanetLevel;
			if(zoomTarget < ZoomPlanetLevel && state != ZoomState.PlanetOverview)
				state = ZoomState.PlanetOverview;
		}

		private double GetZoomLevelFromEnum(SetCameraTargetZoom setCameraTargetZoom)
		{
			switch(setCameraTargetZoom)
			{
				case SetCameraTargetZoom.PlanetOverview:
					return 0;
				case SetCameraTargetZoom.PlanetLevel:
					// The 0.001 margin puts the target just above the planet level, so the spring
					// in AtPlanetLevel does not act.
					return ZoomPlanetLevel + 0.001;
				case SetCameraTargetZoom.FullZoom:
					return 1;
				case SetCameraTargetZoom.Half:
					return ZoomPlanetLevel + (1 - ZoomPlanetLevel) * 0.5f;
				case SetCameraTargetZoom.ZoomUnchanged:
					return zoomLevel;
				default:
					throw new ArgumentOutOfRangeException("setCameraTargetZoom");
			}
		}

		private void MoveToTarget(TimeSpan deltaTime)
		{
			// Adding pi/2 turns patch angles (patch 0 at pi/2) into camera angles, then the result
			// is wrapped to the short way round.
			var deltaAngle = planetTarget - planetTargetFrom + (float)Math.PI / 2;
			var deltaZoom = zoomTarget - zoomTargetFrom;

			// Ensure that delta is within [-pi, pi].
			if(deltaAngle >= Math.PI)
				deltaAngle -= (float)Math.PI * 2;
			else if(deltaAngle <= -Math.PI)
				deltaAngle += (float)Math.PI * 2;

			targetTimeNow += deltaTime.TotalSeconds;

			// Progress is capped at 1, so the last frame lands exactly on the target, then reports
			// it on the next check past targetTime.
			var normalized = Math.Min(targetTimeNow, targetTime) / targetTime;
			if(targetEasingFunction != null)
				normalized = targetEasingFunction.Ease((float)normalized);

			// Move the camera
			planetAngle = planetTargetFrom + deltaAngle * normalized;
			ZoomLevel = (float)(zoomTargetFrom + deltaZoom * normalized);
			planetAngleAcceleration = 0;

			if(targetTimeNow > targetTime)
			{
				// When user input is off, leftover spin is cleared so the view stays where it was
				// placed.
				if(!allowUserInteraction)
					planetAngleVelocity = planetAngleAcceleration = 0;

				OnTargetReached(new CameraControllerReachedTarget(SetCameraTargetResult.TargetReached));

				// Arriving at or above the planet level sets the zoom state directly, because the
				// state machine did not run during the move.
				if(zoomLevel >= ZoomPlanetLevel)
					state = ZoomState.AtPlanetLevel;
			}
		}

		private float elevation;

		private bool hasTarget;
		private double targetTime;
		private double targetTimeNow;
		private double planetTargetFrom;
		private double planetTarget;
		private IEasingFunction targetEasingFunction;
		private double zoomTarget;
		private double zoomTargetFrom;
		private bool targetFromUI;

		public event EventHandler<CameraControllerReachedTarget> TargetReached;

		private void InvokePropertyChanged(CameraControllerProperties property)
		{
			propertyChangedEvents.InvokePropertyChanged(this, property);
		}

		private float zoomMomentum;
		private double zoomVelocity;
		private double zoomAcceleration;

		public IPropertyChangedEventCollection<CameraControllerProperties> PropertyChanged { get { return propertyChangedEvents; } }

		private double planetAngle;
		private double mouseDownAngle;
		private bool isDragging;
		private double planetAngleVelocity;
		private double planetAngleAcceleration;
		/// <summary>
		/// Starts out of range until Initialize. This also makes the first ZoomLevel assignment
		/// differ from the old value, so Zoom is set.
		/// </summary>
		private float zoomLevel = 10;
		private bool allowUserInteraction;
		private Vector2 mouseScreenPosition;
		private bool keyLeftIsDown;
		private bool keyRightIsDown;
		private bool keyDownIsDown;
		private bool keyUpIsDown;
		private float scrollTicks;
		private readonly PropertyChangedEventCollection<CameraControllerProperties> propertyChangedEvents = new PropertyChangedEventCollection<CameraControllerProperties>();
		private double planetTurnSpeed = 15;
		Random rnd = new Random();
		List<CameraShakeEvent> shakeEvents = new List<CameraShakeEvent>();
		public const float ShakeMaster = 1.4f;

		public bool AllowUserInteraction
		{
			get { return allowUserInteraction; }
			set
			{
				allowUserInteraction = value;
				if(!allowUserInteraction)
				{
					isDragging = false;
					keyDownIsDown = false;
					keyLeftIsDown = false;
					keyRightIsDown = false;
					keyUpIsDown = false;
				}
			}
		}

		private bool isEnabled;
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				if(isEnabled == value)
					return;

				isEnabled = value;
				OnEnabledChanged();
			}
		}

		private void OnEnabledChanged()
		{
			if(!IsEnabled)
				keyDownIsDown = keyLeftIsDown = keyRightIsDown = keyUpIsDown = false;
		}

		/// <summary>
		/// Opposite keys cancel each other: the last one pressed wins. Returns true only for the
		/// four arrow keys it takes.
		/// </summary>
		public bool OnKeyPressed(Keys key)
		{
			if(!AllowUserInteraction)
				return key == Keys.Left || key == Keys.Right || key == Keys.Down || key == Keys.Up;
			if(key == Keys.Left)
			{
				keyLeftIsDown = true;
				keyRightIsDown = false;
				return true;
			}
			if(key == Keys.Right)
			{
				keyLeftIsDown = false;
				keyRightIsDown = true;
				return true;
			}
			if(key == Keys.Down)
			{
				keyDownIsDown = true;
				keyUpIsDown = false;
				return true;
			}
			if(key == Keys.Up)
			{
				keyUpIsDown = true;
				keyDownIsDown = false;
				return true;
			}
			return false;
		}

		public void OnKeyReleased(Keys key)
		{
			if(key == Keys.Left)
				keyLeftIsDown = false;
			if(key == Keys.Right)
				keyRightIsDown = false;
			if(key == Keys.Down)
				keyDownIsDown = false;
			if(key == Keys.Up)
				keyUpIsDown = false;
		}

		private void OnTargetReached(CameraControllerReachedTarget e)
		{
			hasTarget = false;

			var handler = TargetReached;
			if(handler != null)
				handler(this, e);
		}

		private class CameraShakeEvent
		{
			/// <summary>
			/// Position of the shake on the planet
			/// </summary>
			public float Position { get; set; }

			/// <summary>
			/// Time it takes to reach the desired intensity
			/// </summary>
			public TimeSpan FadeInDuration { get; set; }
			/// <summary>
			/// Time the effect persists in the desired intensity (excluding fade)
			/// </summary>
			public TimeSpan Duration { get; set; }
			/// <summary>
			/// Time it takes to reach 0 intensity from the desired intensity
			/// </summary>
			public TimeSpan FadeOutDuration { get; set; }
			/// <summary>
			/// Total time of the effect, including fade in and fade out
			/// </summary>
			public TimeSpan TotalDuration { get; set; }
			public float Intensity { get; set; }
			/// <summary>
			/// The time since the camera shake event was added (for interpolation purposes)
			/// </summary>
			public TimeSpan TimeSinceStart { get; set; }
			public float CurrentIntensity { get; private set; }

			/// <summary>
			/// Fade in rises linearly from 0 to Intensity, and fade out falls back to 0. A zero fade time divides by
			/// zero and gives NaN or infinity.
			/// </summary>
			public void UpdateCurrentIntensity()
			{
				if(TimeSinceStart < FadeInDuration)
					CurrentIntensity = (float)(TimeSinceStart.TotalSeconds / FadeInDuration.TotalSeconds) * Intensity;
				else if(TimeSinceStart < Duration + FadeInDuration)
					CurrentIntensity = Intensity;
				else
					CurrentIntensity = (float)(1 - (TimeSinceStart - FadeInDuration - Duration).TotalSeconds / FadeOutDuration.TotalSeconds) * Intensity;
			}

			public bool IsDone { get { return TimeSinceStart > TotalDuration; } }
		}

		public void CreateCameraShakeEvent(float position, TimeSpan fadeInTime, TimeSpan duration, TimeSpan fadeOutTime, float intensity)
		{
			var shakeEvent = new CameraShakeEvent()
			{
				Position = position,
				FadeInDuration = fadeInTime,
				Duration = duration,
				FadeOutDuration = fadeOutTime,
				Intensity = intensity,
				TotalDuration = fadeInTime + duration + fadeOutTime,
				TimeSinceStart = TimeSpan.Zero
			};
			shakeEvent.UpdateCurrentIntensity();
			shakeEvents.Add(shakeEvent);
		}

		private void AddCameraShake(TimeSpan deltaTime)
		{
			UpdateShakeEvents(deltaTime);

			if(shakeEvents.Count == 0)
				return;

			// The shake falls off linearly with distance around the planet, measured in turns, and
			// is zero beyond the visible share. Distances are wrapped, so 0.9 counts as 0.1.
			var maxDistance = (float)NumVisiblePatches / planet.PlanetPatchCount;
			float centerOffset = (PlanetAngle - (float)Math.PI / 2 + 2 * (float)Math.PI) / (2 * (float)Math.PI);
			if(centerOffset > 1)
				centerOffset -= 1;

			// Calculate all shake events
			float currentIntensity = shakeEvents.Max(s =>
				{
					var intensity = s.CurrentIntensity;
					var distance = Math.Abs(s.Position - centerOffset);
					if(distance > 0.5f)
						distance = 1 - distance;
					return Math.Max((1 - (distance / maxDistance)) * intensity, 0);
				});

			// A factor indicating how much of zoom is camera shake benefitial. At higher levels, shake is too intense.
			float zoomFactor = Math.Max(0, (ZoomLevel - settings.PlanetLevel + 0.2f) / (1 - settings.PlanetLevel));
			zoomFactor = (float)(1 - Math.Pow(1 - zoomFactor, 2));

			var randomVector = (new Vector2((float)rnd.NextDouble(), (float)rnd.NextDouble())) * 2 - Vector2.One;
			if(zoomFactor > 0)
				Position += randomVector * zoomFactor * currentIntensity * ShakeMaster;
		}

		private void UpdateShakeEvents(TimeSpan deltaTime)
		{
			foreach(var e in shakeEvents)
			{
				e.TimeSinceStart += deltaTime;
				if(!e.IsDone)
					e.UpdateCurrentIntensity();
			}

			// Done events are dropped after the loop, so the list is not changed while it is
			// walked.
			shakeEvents.RemoveAll(e => e.IsDone);
		}

		public Token Serialize()
		{
			var tokenDictionary = new TokenDictionary();

			tokenDictionary.Add("ZoomLevel", ZoomLevel);
			tokenDictionary.Add("PlanetAngle", planetAngle);
			tokenDictionary.Add("ZoomState", (int)state);

			return tokenDictionary;
		}

		/// <summary>
		/// Defaults match a fresh controller. Elevation and position are set at once, with no
		/// smoothing, so the view does not glide after loading.
		/// </summary>
		public void Deserialize(Token token)
		{
			ZoomLevel = token.GetValue("ZoomLevel", 0f);
			planetAngle = token.GetValue("PlanetAngle", Math.PI);
			state = (ZoomState)token.GetValue("ZoomState", (int)ZoomState.PlanetOverview);

			elevation = GetElevationAtPlanetAngle();
			var p = elevation * GetZoomToPositionLength();
			Position = new Vector2((float)Math.Sin(planetAngle), -(float)Math.Cos(planetAngle)) * p;
			Rotation = (float)(planetAngle - (float)Math.PI);
		}

		private float GetElevationAtPlanetAngle()
		{
			float patchPlanetAngle = 2 * (float)Math.PI / contour.Length;
			float elevation = 0;
			var smoothness = 5;
			// Averages the contour radius over 5 samples one patch apart (-2..2) to smooth out
			// bumps in the ground.
			for(int i = -smoothness / 2; i <= smoothness / 2; i++)
			{
				float length = contour.Evaluate((float)(((planetAngle + (float)Math.PI / 2 + (float)Math.PI + i * patchPlanetAngle) % (2 * (float)Math.PI)) / (2 * (float)Math.PI))).Length();
				elevation += (1f / smoothness) * length;
			}
			return elevation;
		}
	}
}
