/*
 * Drops or recovers junk according to the civilization's irresponsibility, checked once per
 * second. Each junk piece raises the thresholds by 20. At or above 20 plus 20 per piece, a drop
 * task is created while fewer drop tasks than WorkForce exist. Below 20 per piece minus 2, one
 * random piece is removed. Drift equals irresponsibility.
 */
using System.Linq;

using Microsoft.Xna.Framework;

using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Tasks;

using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Controller.Civilizations.Policies
{
	public class GarbagePolicy : AbstractPolicy
	{
		public GarbagePolicy(Civilization model) : base(model)
		{
		}

		protected override void Tick(Microsoft.Xna.Framework.GameTime gameTime)
		{
			// Example: with 2 pieces, 60 or more adds junk, below 38 removes a piece, and values
			// in between change nothing.
			if (this.Civilization.Irresponsibility >=
				20 + this.Civilization.Junk.Count * 20)
			{
				if (this.Civilization.TaskList.OfType<DropJunkLocationTask>().Count() < WorkForce)
				{
					// Assign a drop task

					float posX = (this.Civilization.Center.Index
						- Civilization.Radius + 2 * (Civilization.Radius) *
						RandomHelper.NextFloat()) / this.Planet.PlanetPatchCount;

					// x is the center index plus a random offset within ±Radius, divided by
					// PlanetPatchCount to give a fraction of the planet; y falls between 0.1 and
					// 0.9.
					CreateTask(new DropJunkLocationTask(this.Civilization.Planet, new Vector2(posX, 0.1f + 0.8f * RandomHelper.NextFloat())));
				}
			}
			else
			{
				if (this.Civilization.Junk.Count > 0 && this.Civilization.Irresponsibility <
				    this.Civilization.Junk.Count * 20 - 2)
				{
					// Retrieve junk
					this.Civilization.Junk.Remove(this.Civilization.Junk.Shuffle(RandomHelper.Random).First());
				}
			}
		}

		public override float TickRate
		{
			get { return 1.0f; }
		}

		public override float UpdateDrift()
		{
			return Drift = this.Civilization.Irresponsibility;
		}
	}
}
