/*
 * Picks the surface patch under a world point by converting it to an angle and a radius around the
 * origin. The point must lie above the humus contour and below the outer contour at that angle.
 * When both checks pass, the method yields exactly one patch, and otherwise it yields nothing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.View.Contours;

namespace Reus.View.Pickers
{
	public class PatchPicker : IPicker<Patch>
	{
		private PlanetContours contour;
		private Surface surface;

		public PatchPicker(PlanetContours contour, Surface surface)
		{
			this.contour = contour;
			this.surface = surface;
		}

		public IEnumerable<Patch> GetObjectsAt(Vector2 worldPosition)
		{
			float angle = (float)Math.Atan2(worldPosition.Y, worldPosition.X);
			// Maps the angle to a fraction of a full turn. For example, (0, 10) gives π/2, which
			// becomes 0.25.
			float horizontalPosition = angle / MathHelper.TwoPi;

			// Squared lengths are compared against squared contour radii, so no square root is
			// needed.
			float lengthSquared = Vector2.DistanceSquared(Vector2.Zero, worldPosition);

			if (lengthSquared > this.contour.Underground.Humus.Evaluate(horizontalPosition).LengthSquared())
			{
				if (lengthSquared < this.contour.Contour.Evaluate(horizontalPosition).LengthSquared())
				{
					// Scales the fraction by the patch count. With 40 patches, 0.25 becomes index
					// 10.
					int patchIdx = (int)Math.Floor(horizontalPosition * surface.Count);

					yield return surface[patchIdx];
				}
			}
		}
	}
}
