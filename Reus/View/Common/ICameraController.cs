/*
 * Defines what the view objects read from the planet camera and how they steer it: a target patch
 * with a zoom choice, and shake events. Position and zoom changes are reported through the
 * CameraControllerProperties notifications.
 */
using System;
using QuaviBex.Animation.Easing;
using QuaviBex.Game2D;
using Reus.Actions;
using Reus.Model;

namespace Reus.View.Common
{
	/// <summary>
	/// The camera around the planet as the view objects see it.
	/// </summary>
	public interface ICameraController : INotifyPropertyChanged<CameraControllerProperties>
	{
		float Zoom { get; }
		/// <summary>
		/// The only settable member; Zoom is read-only beside it.
		/// </summary>
		float ZoomLevel { get; set; }
		float PlanetAngle { get; }
		float PatchPlanetAngle { get; }
		int NumVisiblePatches { get; }
		ParallaxSettings ParallaxSettings { get; }
		ParallaxParameters ParallaxParameters { get; }

		/// <summary>
		/// Only the target and zoom choice are required; the other arguments have defaults.
		/// </summary>
		void SetTarget(Patch target, SetCameraTargetZoom setCameraTargetZoom, bool allowZoomOut = false, TimeSpan? duration = null, IEasingFunction easingFunction = null, bool fromUI = false);
		void CreateCameraShakeEvent(float position, TimeSpan fadeInTime, TimeSpan duration, TimeSpan fadeOutTime, float intensity);
	}
}
