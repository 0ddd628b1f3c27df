/*
 * Names the two camera properties whose changes the camera controller reports.
 */
namespace Reus.View.Common
{
	public enum CameraControllerProperties
	{
		CameraPosition,
		CameraZoom
	}
}
