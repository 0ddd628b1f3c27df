using Reus.Model;
using Reus.View.Contours;

namespace Reus.View.Components
{
	/// <summary>
	/// Places its owner on the backdrop strip, between the backdrop contour and the gameplay contour.
	/// </summary>
	public class BackDropSurfacePositionComponent : SurfacePositionComponent
	{
		public BackDropSurfacePositionComponent(Patch patch, float x, float y)
			: base(patch, x, y)
		{
		}

		protected override void GetContours(PlanetContours contours, out SurfaceContour outerContour, out SurfaceContour innerContour)
		{
			outerContour = contours.Background.BackDropContour;
			innerContour = contours.Contour;
		}
	}
}
