/*
 * Evaluates a 2D cubic Bézier at t in Bernstein form: t = 0 gives a, and t = 1 gives d.
 */
using Microsoft.Xna.Framework;

namespace Reus.View
{
	static class CubicCurve
	{
		public static Vector2 Evaluate(Vector2 a, Vector2 b, Vector2 c, Vector2 d, float t)
		{
			float s = 1 - t;

			return s * s * s * a + 3 * s * s * t * b + 3 * s * t * t * c + t * t * t * d;
		}
	}
}
