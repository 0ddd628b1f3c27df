using Reus.View.Components;

namespace Reus.View.Giants
{
	/// <summary>
	/// Places a giant on the surface. Giants wade through the oceans on the sea floor unless they
	/// float on the water.
	/// </summary>
	public class GiantSurfacePositionComponent : SurfacePositionComponent
	{
		public GiantSurfacePositionComponent(float horizontalPosition, float verticalPosition, bool rotateWithCurve, bool floatsOnWater)
			: base(horizontalPosition, verticalPosition, rotateWithCurve, floatsOnWater ? 1f : 0f)
		{
		}
	}
}
