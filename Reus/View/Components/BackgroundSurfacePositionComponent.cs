using Reus.Model;
using Reus.View.Contours;

namespace Reus.View.Components
{
	/// <summary>
	/// Places its owner on the far background strip, between the background contour and the
	/// gameplay contour.
	/// </summary>
	public class BackgroundSurfacePositionComponent : SurfacePositionComponent
	{
		public BackgroundSurfacePositionComponent(Patch patch, float x, float y)
			: base(patch, x, y)
		{
		}

		protected override void GetContours(PlanetContours contours, out SurfaceContour outerContour, out SurfaceContour innerContour)
		{
			outerContour = contours.Background.BackBackgroundContour;
			innerContour = contours.Contour;
		}
	}
}
