/*
 * Finds the giant representations under a world point, using each giant's own hit test and
 * returning the highest Layer first.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.View.Giants;

namespace Reus.View.Pickers
{
	class GiantPicker : IPicker<GiantRepresentation>
	{
		private readonly GiantManager giantManager;

		public GiantPicker(GiantManager giantManager)
		{
			this.giantManager = giantManager;
		}

		public IEnumerable<GiantRepresentation> GetObjectsAt(Vector2 worldPosition)
		{
			// The query is deferred, so hit tests run in parallel only when it is enumerated,
			// against the giants' state at that moment.
			return giantManager.AsParallel()
			                   .Where(giant => giant.HitTest(worldPosition))
			                   .OrderByDescending(g => g.Layer);
		}
	}
}
